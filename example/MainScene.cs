/*
 * Builds the Main scene in code: Register files Build under "Main", and the engine runs it each
 * time that scene loads, after the old objects are cleared, so every load gets new objects. Build
 * goes in this order: camera, controller with its screens, health bar and clips, the tagged UI
 * holders, the player, the solid floor and walls, the trigger props, and the idols last. The idols
 * come last because they copy the lightning and thunder set just before them. Make, Box, Rule and
 * Idol are the builders it nests.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene "Main", built in code as the engine would load it from the scene file. The level runs
/// along one floor: the crate, three idols, the start, two idols and the candle in the first room;
/// two idols, the puddle, an idol and the ladder in the second.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Shared by every idol of one load: one lightning object and one thunder clip, reassigned each
    /// time Build runs.
    /// </summary>
    private static Transform bolt;
    private static AudioClip thunder;

    public static void Register()
    {
        Engine.scenes["Main"] = Build;
    }

    private static void Build()
    {
        Make("Main Camera", "MainCamera", 0, 0).AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        GameObject controller = Make("Game Controller", "GameController", 0, 0);
        controller.AddComponent<AudioSource>();
        IdolGameLogic logic = controller.AddComponent<IdolGameLogic>();
        logic.titleScreen = new GameObject("title");
        logic.instructionsScreen = new GameObject("instructions");
        logic.gameScreen = new GameObject("game");
        logic.deathScreen = new GameObject("death");
        logic.healthBarImage = new GameObject("Health Bar", typeof(RectTransform)).AddComponent<Image>();
        logic.healthBarImage.rectTransform.sizeDelta = new Vector2(40, 10);
        logic.collectSound = new AudioClip { name = "collect" };
        logic.crateSound = new AudioClip { name = "crate" };
        // Found later only by tag ("Announce", "IdolContainer"), so these two need no variable.
        new GameObject("Announcement", typeof(RectTransform)) { tag = "Announce" }.AddComponent<Text>();
        new GameObject("Idol Panel", typeof(RectTransform)) { tag = "IdolContainer" };

        // Solid 1 by 2.5 body: the floor's top is at -1.75 + 0.5 = -1.25 and the player's half
        // height is 1.25, so it comes to rest at y 0.
        GameObject player = Box("Player", "Player", 0, 0, 1, 2.5f, false);
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<Animator>();
        player.AddComponent<Rigidbody2D>().gravityScale = 5;
        PlayerMovement movement = player.AddComponent<PlayerMovement>();
        movement.max_x_velocity = 4;
        movement.x_movement_velocity = 2;
        movement.y_jump_velocity = 15;

        // The floor spans x -9.5 to 24.5, between the walls' inner faces at -9.5 and 24; both
        // walls span y -2 to 8.
        Box("Floor", "Untagged", 7.5f, -1.75f, 34, 1, false);
        Box("Left Wall", "Untagged", -10, 3, 1, 10, false);
        Box("Right Wall", "Untagged", 24.5f, 3, 1, 10, false);
        // Triggers block nothing and only get enter and exit messages; the ladder runs from the
        // floor's top at -1.25 up to 6.75.
        Box("Ladder", "Ladder", 21, 2.75f, 1, 8, true);
        Box("Crate", "Untagged", -7.5f, 0, 1, 2, true).AddComponent<Crate>();
        Box("Candle", "Interact", 6, -0.75f, 0.5f, 1, true).AddComponent<Candle>();
        // The holder sits at the origin, so the children's false worldPositionStays leaves them
        // where they were placed either way.
        Transform puddle = new GameObject("Puddle").transform;
        Box("Puddle Near", "Untagged", 15.5f, 2, 4, 8, true).AddComponent<PuddleNear>().transform.SetParent(puddle, false);
        // The water's top is -1.15, 0.1 above the floor's top, so a grounded player overlaps it
        // while within 0.7495 of x 15.5; a jump over it misses.
        Box("Puddle Water", "Untagged", 15.5f, -1.3f, 0.5f, 0.3f, true).AddComponent<PuddleSplash>().transform.SetParent(puddle, false);

        // Must be set before the Idol calls below, which copy these into each idol.
        bolt = Make("Lightning", "Lightning", 0, 0).transform;
        bolt.gameObject.AddComponent<SpriteRenderer>();
        thunder = new AudioClip { name = "thunder" };
        Idol(0, -6, "Idol of Quiet",
            Rule(IdolEffect.Effect.NO_CROUCHING, "Kneel to no one!", "Kneel if you must.", "No crouching"),
            Rule(IdolEffect.Effect.NO_CLIMBING, "Keep off my ladders!", "Climb as you like.", "No climbing"),
            Rule(IdolEffect.Effect.NO_WATER, "Water is not for you!", "Drink, then.", "No water"),
            Rule(IdolEffect.Effect.NO_IDLE, "Never rest!", "Rest now.", "No idling"));
        Idol(1, -4, "Idol of Stone", Rule(IdolEffect.Effect.NO_JUMPING, "Feet on the ground!", "Leap again.", "No jumping"));
        // The 3 becomes arg1, the interval in seconds; the other rules leave it at 0.
        Idol(2, -2, "Idol of Storms", Rule(IdolEffect.Effect.JUMP_EVERY_X_SECONDS, "Leap for me!", "Be still.", "Jump every 3 seconds", 3));
        Idol(3, 2, "Idol of Night", Rule(IdolEffect.Effect.NO_LIT_CANDLE, "Leave no flame behind!", "Burn what you will.", "No lit candles"));
        Idol(4, 4, "Idol of Day", Rule(IdolEffect.Effect.NO_UNLIT_CANDLE, "Leave no candle dark!", "Let them go dark.", "No unlit candles"));
        Idol(5, 10, "Idol of Dust", Rule(IdolEffect.Effect.NO_SPLASHING_IN_PUDDLES, "Stay dry!", "Splash away.", "No splashing in puddles"));
        Idol(6, 12, "Idol of Rain", Rule(IdolEffect.Effect.MUST_SPLASH_IN_PUDDLES, "Splash in every puddle!", "Stay dry if you like.", "Splash in every puddle"));
        Idol(7, 19, "Idol of Heights", Rule(IdolEffect.Effect.NO_FALLING, "Do not fall!", "Fall as you please.", "No falling"));
    }

    private static GameObject Make(string name, string tag, float x, float y)
    {
        GameObject o = new GameObject(name) { tag = tag };
        o.transform.position = new Vector3(x, y);
        return o;
    }

    private static GameObject Box(string name, string tag, float x, float y, float width, float height, bool trigger)
    {
        GameObject o = Make(name, tag, x, y);
        Collider2D box = o.AddComponent<Collider2D>();
        // Full width and height, centred on the position; Physics2D treats a box with trigger
        // false as solid.
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return o;
    }

    private static IdolEffect Rule(IdolEffect.Effect type, string curse, string absolve, string description, float seconds = 0)
    {
        return new IdolEffect { effectType = type, curseText = curse, absolveText = absolve, description = description, arg1 = seconds };
    }

    /// <summary>
    /// An idol on the floor at x; its panel's icon is the index'th along the top of the screen.
    /// </summary>
    private static void Idol(int index, float x, string name, params IdolEffect[] effects)
    {
        // A 0.5 by 1 trigger at y 0, inside the grounded player's box, which spans y -1.25 to
        // 1.25.
        GameObject o = Box(name, "Interact", x, 0, 0.5f, 1, true);
        o.AddComponent<SpriteRenderer>();
        o.AddComponent<AudioSource>();
        Idol idol = o.AddComponent<Idol>();
        idol.idolName = name;
        idol.effects = effects;
        idol.lightningSprite = bolt;
        idol.lightningSound = thunder;
        Transform panel = new GameObject("IdolUI", typeof(RectTransform)).transform;
        panel.SetParent(o.transform, false);
        new GameObject("Text", typeof(RectTransform)).AddComponent<Text>().transform.SetParent(panel, false);
        Image icon = new GameObject("Icon", typeof(RectTransform)).AddComponent<Image>();
        // Set before SetParent, which keeps world positions; index 3 gives the screen point (420,
        // 900).
        icon.transform.position = new Vector3(60 + 120 * index, 900);
        icon.transform.SetParent(panel, false);
    }
}
