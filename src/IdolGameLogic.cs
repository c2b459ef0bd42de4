/*
 * Runs the game's screens as four panels, showing one at a time. It also tracks player health and
 * the idols currently held, and shows announcements. Collecting an idol curses the player and adds
 * the idol to the held list, while touching a crate absolves and clears them all. Lightning calls
 * TakeDamage, and at zero health the death screen shows before the scene reloads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IdolGameLogic : MonoBehaviour
{
    public float instructionsPauseLength = 4;
    public GameObject titleScreen;
    public GameObject instructionsScreen;
    public GameObject gameScreen;
    public GameObject deathScreen;
    public Image healthBarImage;
    public AudioClip collectSound;
    public AudioClip crateSound;

    /// <summary>
    /// 0 means not yet measured; the first RenderHealth takes the bar's width at that moment as the
    /// width of one health point.
    /// </summary>
    private float oneHealthWidth = 0;
    private AudioSource audio;
    private PlayerMovement player;
    private float health;
    /// <summary>
    /// Idols whose curses are active, in collection order; TouchedCrate empties it.
    /// </summary>
    private List<Idol> idolsHolding = new List<Idol>();
    public float startingHealth = 3f;
    private Coroutine currentFadeRoutine;


    void Awake()
    {
        audio = GetComponent<AudioSource>();
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMovement>();
        // The candle and puddle events are static and outlive a reload: no curse carries over.
        Candle.onLeaveCandle = null;
        PuddleNear.onLeavePuddle = null;
        GotoTitles();
    }

    public void GotoTitles()
    {
        titleScreen.SetActive(true);
        gameScreen.SetActive(false);
        instructionsScreen.SetActive(false);
        deathScreen.SetActive(false);
    }

    public void GotoInstructions()
    {
        titleScreen.SetActive(false);
        gameScreen.SetActive(false);
        instructionsScreen.SetActive(true);
        deathScreen.SetActive(false);
        // The coroutine ends with the first click, Space or Return, the only way on from here.
        StartCoroutine(GameAfterClick(instructionsPauseLength));
    }

    public void GotoGame()
    {
        // Each start resets health, so the bar is redrawn before the game panel appears.
        health = startingHealth;
        RenderHealth();
        titleScreen.SetActive(false);
        gameScreen.SetActive(true); ;
        instructionsScreen.SetActive(false);
        deathScreen.SetActive(false);
    }

    public void GotoDie()
    {
        titleScreen.SetActive(false);
        gameScreen.SetActive(false);
        instructionsScreen.SetActive(false);
        deathScreen.SetActive(true);
        StartCoroutine(PauseThenReloadScene());
    }

    /// <summary>
    /// On the title, any of E, Return or Space starts the game and resets health to startingHealth.
    /// Escape reloads the scene.
    /// </summary>
    void OnGUI()
    {
        Event e = Event.current;
        if (e.type == EventType.KeyDown && titleScreen.activeSelf)
        {
            if (e.keyCode == KeyCode.E || e.keyCode == KeyCode.Return || e.keyCode == KeyCode.Space)
            {
                GotoGame();
            }
        }
        if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Escape)
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

    }

    private IEnumerator PauseThenReloadScene()
    {
        // Five seconds on the death screen, then the active scene reloads from scratch.
        yield return new WaitForSeconds(5);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void QuitGame()
    {
        Application.Quit();
    }


    private IEnumerator GameAfterClick(float pauseSecs)
    {
        while (true)
        {
            // Polled once per frame; mouse buttons 0 and 1 are the left and right clicks.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
            {
                break;
            }
            yield return null;
        }
        GotoGame();
    }

    public void IdolCollected(Idol idol)
    {
        Debug.Log("Idol Collected: "+idol);
        idol.HideInGameSprite();
        idol.CursePlayer(player);
        idolsHolding.Add(idol);
        if (collectSound != null)
        {
            AudioSource.PlayClipAtPoint(collectSound, transform.position);
        }
    }

    public void TouchedCrate()
    {
        Debug.Log("Touched Crate");
        // With an empty list, only the crate sound plays.
        foreach (Idol idol in idolsHolding)
        {
            idol.AbsolvePlayer(player);
        }
        idolsHolding.Clear();
        if (crateSound != null)
        {
            AudioSource.PlayClipAtPoint(crateSound, transform.position);
        }
    }

    public void Announce(string text)
    {
        // Empty strings, such as an effect with no curseText, are ignored.
        if (text == string.Empty)
        {
            return;
        }
        Debug.Log("Announce: "+text);
        // Only the newest fade runs, so earlier lines stay on screen and are all cleared two
        // seconds after the latest one. Two announcements 1 s apart both show until 3 s.
        if (currentFadeRoutine != null)
        {
            StopCoroutine(currentFadeRoutine);
        }
        currentFadeRoutine = StartCoroutine(AnnouncementAndFade(text, 2));
    }

    private IEnumerator AnnouncementAndFade(string text, float secs)
    {
        Text textUI = GameObject.FindGameObjectWithTag("Announce").GetComponent<Text>();        
        // Appends a new line rather than replacing the text, so stacked prompts stay readable.
        if (textUI.text != string.Empty)
        {
            textUI.text += "\n";
        }
        textUI.text += text;        
        yield return new WaitForSeconds(secs);
        textUI.text = string.Empty;
    }


    public void TakeDamage()
    {
        // health is a float lowered by one per hit; with startingHealth 3, the third hit reaches 0
        // and ends the game.
        health--;
        RenderHealth();
        if (health <= 0)
        {
            GotoDie();
        }
    }


    private void RenderHealth()
    {
        if (oneHealthWidth == 0)
        {
            oneHealthWidth = healthBarImage.rectTransform.sizeDelta.x;
        }
        Vector2 v = healthBarImage.rectTransform.sizeDelta;
        // With a one-point width of 40 and health 2, the bar is 80 wide; at 0 it vanishes.
        v.x = oneHealthWidth * health;
        healthBarImage.rectTransform.sizeDelta = v;
    }
}
