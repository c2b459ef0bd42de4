/*
 * Plays the game headlessly through Program's commands and Engine.Step, one new scene per test,
 * and checks positions, announcements, the health bar and printed sounds. Engine state is static,
 * so parallel runs are off. Helpers hold keys frame by frame: Until steps until a condition holds,
 * and WalkTo, Collect and Climb build on it. Each frame is 0.02 s, so 50 frames are one second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a feature of the game, played with held keys through the start's scene and the
/// engine's frame loop, then the rule cases each feature rests on.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Receives everything printed, including the stub audio's "sound: &lt;clip&gt;" lines that the
    /// tests search.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts from a newly loaded Main
    /// scene on the title screen.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(output);
        Console.SetError(TextWriter.Null);
        Program.Start();
    }

    /// <summary>
    /// Looked up on every use, since a reload replaces every object and a held reference would
    /// point into the old scene.
    /// </summary>
    private static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;
    private static string Announced => GameObject.FindGameObjectWithTag("Announce").GetComponent<Text>().text;
    private static float HealthBar => GameObject.FindGameObjectWithTag("GameController").GetComponent<IdolGameLogic>().healthBarImage.rectTransform.sizeDelta.x;

    private static GameObject Find(string name) => Engine.objects.First(o => o.name == name);

    /// <summary>
    /// A bare number such as "50" steps that many frames with no key held.
    /// </summary>
    private static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Command(command);
        }
    }

    /// <summary>
    /// Holds the keys, frame by frame, until done (at most 1000 frames).
    /// </summary>
    private static void Until(Func<bool> done, params KeyCode[] keys)
    {
        // done is checked before each frame, so a condition that is already true costs no frame;
        // after 1000 frames it stops quietly and the asserts that follow fail instead.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Engine.Step(keys);
        }
    }

    /// <summary>
    /// Runs toward x, lets go just before it and waits a second to come to rest there.
    /// </summary>
    private static void WalkTo(float x)
    {
        // The key is picked once, from the side the target is on. WalkTo(6) from 0 holds D until x
        // passes 5.4; the grounded slowdown of 0.85 a frame then ends the drift during the rest.
        Until(() => Mathf.Abs(Player.position.x - x) < 0.6f, x > Player.position.x ? KeyCode.D : KeyCode.A);
        Play("50");
    }

    private static void Collect(float x)
    {
        WalkTo(x);
        // E must come while the player's 1-wide box overlaps the idol's 0.5-wide trigger, within
        // about 0.75 of its centre.
        Play("E");
    }

    /// <summary>
    /// Walks into the ladder from that side, climbs for that many frames, hangs, then steps off
    /// that way and lands. Returns the height the player hung at.
    /// </summary>
    private static float Climb(KeyCode side, int frames)
    {
        Rigidbody2D body = Player.GetComponent<Rigidbody2D>();
        Until(() => body.gravityScale == 0, side);
        Play("W " + frames, "20");
        float top = Player.position.y;
        Until(() => body.gravityScale == 5, side);
        Play("50");
        return top;
    }

    [Fact]
    public void TitleThenInstructionsThenGame()
    {
        // The trailing space shows title is the only active screen, since the active names are
        // joined with ", ".
        Assert.Contains("screen: title ", Program.Screen());
        Play("play");
        Assert.Contains("screen: instructions ", Program.Screen());
        Play("Mouse0");
        Assert.Contains("screen: game  health bar: 120", Program.Screen());
        Program.Start();
        Play("E");
        Assert.Contains("screen: game ", Program.Screen());
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // quit ends Run's loop before E is read, so no printed screen shows the game.
        Program.Run(new StringReader("quit\nE\n"));
        Assert.DoesNotContain("screen: game", output.ToString());
    }

    [Fact]
    public void EscapeReloadsTheSceneAndLiftsItsRules()
    {
        Collect(10);
        Play("Escape");
        Assert.Contains("screen: title ", Program.Screen());
        Assert.Contains("player (0.00, 0.00)", Program.Screen());
        Assert.Equal(10, Find("Idol of Dust").transform.position.x);
        WalkTo(19);
        // Walking to 19 crosses the water at 15.5, which would announce the Dust rule had it
        // survived the reload.
        Assert.DoesNotContain("Splashing offends me", Announced);
    }

    [Fact]
    public void RunsFacingTheKeyAndComesToRest()
    {
        Play("A 20");
        Assert.True(Player.position.x < -1 && Player.localScale.x < 0);
        Play("D 40", "60");
        float x = Player.position.x;
        Assert.True(x > 0 && Player.localScale.x > 0);
        Play("10");
        Assert.Equal(x, Player.position.x, 2);
    }

    [Fact]
    public void JumpRisesLandsAndReportsThePeak()
    {
        float reported = 0;
        float peak = 0;
        Player.GetComponent<PlayerMovement>().onJumped += height => reported = height;
        Play("W");
        // peak is updated on every check, so the loop ends only after the reported height arrives.
        Until(() => (peak = Math.Max(peak, Player.position.y)) > 0 && reported > 0);
        Assert.True(peak > 2);
        Assert.Equal(peak, reported, 3);
        Assert.Equal(0, Player.position.y, 3);
        reported = 0;
        Play("W D", "60");
        Assert.True(reported > 2);
        reported = 0;
        Play("A 250", "W A", "A 60");
        Assert.True(reported > 2);
    }

    [Fact]
    public void ClimbsHangsAndFallsOffTheLadder()
    {
        List<float> falls = new List<float>();
        Player.GetComponent<PlayerMovement>().onFall += falls.Add;
        Play("D 10");
        // Lifted mid-run, as if the floor ended: running off an edge is a fall.
        Player.position.y += 3;
        // From 3 units up, the drop is reported as the first fall, between 2.5 and 3; stepping off
        // the ladder is the second fall, equal to the hanging height.
        Play("D 60");
        float top = Climb(KeyCode.D, 40);
        Assert.True(top > 1.5f);
        Assert.Equal(2, falls.Count);
        Assert.InRange(falls[0], 2.5f, 3);
        Assert.Equal(top, falls[1], 2);
        Assert.Equal(0, Player.position.y, 3);
        Assert.Equal(5, Player.GetComponent<Rigidbody2D>().gravityScale);
    }

    [Fact]
    public void CameraSnapsToRooms()
    {
        // Pins the camera's switch between x 7.8 and 8.2, halfway to the second room's camera at
        // 16, and likewise at -8.2 on the left.
        Until(() => Player.position.x > 7.8f, KeyCode.D);
        Assert.Contains("camera (0.00, 0.00)", Program.Screen());
        Until(() => Player.position.x > 8.2f, KeyCode.D);
        Assert.Contains("camera (16.00, 0.00)", Program.Screen());
        Until(() => Player.position.x < -8.2f, KeyCode.A);
        Assert.Contains("camera (-16.00, 0.00)", Program.Screen());
    }

    [Fact]
    public void InteractAnnouncesTheVerbAndTriggersTheCandle()
    {
        WalkTo(6);
        Assert.Contains("Light Candle?", Announced);
        Play("E");
        Assert.True(Find("Candle").GetComponent<Candle>().burning);
    }

    [Fact]
    public void CollectingAnIdolShowsItsRules()
    {
        WalkTo(-4);
        Assert.Contains("Collect Idol?", Announced);
        Play("E");
        GameObject idol = Find("Idol of Stone");
        Assert.False(idol.GetComponent<SpriteRenderer>().enabled);
        // A collected idol is hidden and moved 1000 units left of its -4.
        Assert.Equal(-1004, idol.transform.position.x);
        Assert.Contains("idol: Idol of Stone: \n        No jumping", Program.Screen());
        Assert.Contains("Feet on the ground!", Announced);
        Assert.Contains("sound: collect", output.ToString());
    }

    [Fact]
    public void LandingAJumpUnderNoJumpingStrikes()
    {
        Collect(-4);
        Play("W", "40");
        Assert.Contains("Grounded are my followers!", Announced);
        Play("30", "Space");
        Assert.Equal(80, HealthBar);
    }

    [Fact]
    public void FallingMoreThanOneUnitStrikes()
    {
        Collect(19);
        // Hanging after 5 frames of climbing is low enough that the drop doesn't strike; after 40
        // frames it does.
        Climb(KeyCode.D, 5);
        Assert.DoesNotContain("Do not tumble", Announced);
        Climb(KeyCode.A, 40);
        Assert.Contains("Do not tumble in my sight!", Announced);
    }

    [Fact]
    public void StandingStillStrikesEveryXSecondsUntilAJumpLands()
    {
        Collect(-2);
        Play("100", "W", "100");
        Assert.DoesNotContain("Take to the air", Announced);
        Play("300");
        Assert.Contains("Take to the air, peon!", Announced);
        // The jump restarts the 3-second count; two strikes in the idle stretch after it leave 120
        // - 2 × 40 = 40.
        Assert.Equal(40, HealthBar);
    }

    [Fact]
    public void LeavingACandleStrikesUnderItsRule()
    {
        Collect(2);
        WalkTo(6);
        Play("E");
        // Walking on to 8 leaves the candle's trigger, and that is when the rule is judged.
        WalkTo(8);
        Assert.Contains("Darken my way, fool!", Announced);
        Program.Start();
        Collect(4);
        WalkTo(8);
        Assert.Contains("Light for my passing, ant!", Announced);
    }

    [Fact]
    public void EachPuddleVisitIsJudgedOnItsOwn()
    {
        Collect(10);
        WalkTo(19);
        Assert.Contains("Splashing offends me, die!", Announced);
        // The jump starts at 16.9 and carries the player over the water, so the second crossing
        // doesn't strike and the single hit leaves 80.
        Until(() => Player.position.x < 16.9f, KeyCode.A);
        Play("W A");
        Until(() => Player.position.x < 12.5f, KeyCode.A);
        Play("50");
        Assert.Equal(80, HealthBar);
        Program.Start();
        Collect(12);
        // Past 13.5 the player is inside PuddleNear's trigger but short of the water, so leaving
        // without a splash offends the Rain rule.
        Until(() => Player.position.x > 13.5f, KeyCode.D);
        WalkTo(11);
        Assert.Contains("The touch of water is divine, to ignore it an insult!", Announced);
    }

    [Fact]
    public void AnnounceOnlyRulesNeverStrike()
    {
        Collect(-6);
        Assert.Contains("Kneel to no one!\nKeep off my ladders!\nWater is not for you!\nNever rest!", Announced);
        Play("W", "300");
        Assert.Equal(120, HealthBar);
        Assert.DoesNotContain("thunder", output.ToString());
    }

    [Fact]
    public void LightningFliesFromTheIconAndHurtsOnArrival()
    {
        Collect(-4);
        Play("W");
        Until(() => Announced.Contains("Grounded are my followers!"));
        Transform bolt = GameObject.FindGameObjectWithTag("Lightning").transform;
        // The stub camera at x 0 maps the Stone icon's screen point (180, 900) to (180 - 800) /
        // 100 = -6.2 and (900 - 479) / 100 = 4.21.
        Assert.Equal(-6.2f, bolt.position.x, 3);
        Assert.Equal(4.21f, bolt.position.y, 3);
        Assert.Contains("sound: thunder", output.ToString());
        int frames = 0;
        Until(() => ++frames > 0 && HealthBar < 120);
        Assert.InRange(frames, 24, 26);
        Assert.False(bolt.gameObject.activeSelf);
        Assert.InRange(bolt.position.x - Player.position.x, -0.5f, 0.5f);
    }

    [Fact]
    public void EachHitShortensTheBarUntilDeathThenTheSceneReloads()
    {
        Collect(-2);
        List<float> widths = new List<float>();
        Until(() =>
        {
            if (!widths.Contains(HealthBar))
            {
                widths.Add(HealthBar);
            }
            return Program.Screen().Contains("screen: death");
        });
        // Storms strikes on its own while the player stands still, so the bar steps down by 40 to
        // 0 and death follows.
        Assert.Equal(new float[] { 120, 80, 40, 0 }, widths);
        Play("240");
        Assert.Contains("screen: death ", Program.Screen());
        Play("20");
        Assert.Contains("screen: title ", Program.Screen());
    }

    [Fact]
    public void TheCrateLiftsEveryRule()
    {
        Collect(-2);
        // x -7 is inside the crate's trigger at -7.5; Storms' absolve text is announced and no
        // idol panel is listed.
        WalkTo(-7);
        Assert.Contains("Be still.", Announced);
        Assert.DoesNotContain("idol:", Program.Screen());
        Assert.Contains("sound: crate", output.ToString());
        Play("250");
        Assert.Equal(120, HealthBar);
    }

    [Fact]
    public void AnnouncementsStackAndClearTogether()
    {
        WalkTo(2);
        Play("E");
        Assert.Equal("Collect Idol?\nLeave no flame behind!", Announced);
        Play("95");
        Assert.NotEqual("", Announced);
        Play("10");
        // The stacked lines stay at least 95 frames and are gone by 105, about two seconds.
        Assert.Equal("", Announced);
    }
}
