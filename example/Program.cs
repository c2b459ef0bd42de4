using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. Loads the scene "Main", takes one command a line from standard
/// input and prints what the screen shows after each.
/// </summary>
public static class Program
{
    private static IdolGameLogic Logic => GameObject.FindGameObjectWithTag("GameController").GetComponent<IdolGameLogic>();

    public static void Main()
    {
        Run(Console.In);
    }

    public static void Run(TextReader input)
    {
        Start();
        Console.WriteLine(Screen());
        string line;
        while (!Engine.quit && (line = input.ReadLine()) != null)
        {
            Command(line);
            Console.WriteLine(Screen());
        }
    }

    /// <summary>
    /// Loads the scene, which is built once the first frame ends.
    /// </summary>
    public static void Start()
    {
        MainScene.Register();
        SceneManager.LoadScene("Main");
        Engine.Step();
    }

    /// <summary>
    /// `play` and `quit` click the title screen's buttons; otherwise the keys named (KeyCode names,
    /// Mouse0 for a click) are held for the number of frames at the end of the line, 1 if none.
    /// </summary>
    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (line.Trim() == "play")
        {
            Logic.GotoInstructions();
        }
        else if (line.Trim() == "quit")
        {
            Logic.QuitGame();
        }
        else
        {
            int frames = words.Length > 0 && int.TryParse(words[^1], out int n) ? n : 1;
            KeyCode[] keys = words.Where(w => !int.TryParse(w, out _)).Select(w => Enum.Parse<KeyCode>(w, true)).ToArray();
            for (int i = 0; i < frames; i++)
            {
                Engine.Step(keys);
            }
        }
    }

    public static string Screen()
    {
        IdolGameLogic logic = Logic;
        GameObject[] screens = { logic.titleScreen, logic.instructionsScreen, logic.gameScreen, logic.deathScreen };
        List<string> lines = new List<string>
        {
            $"time {Time.time:0.00}  screen: {string.Join(", ", screens.Where(s => s.activeSelf))}  health bar: {logic.healthBarImage.rectTransform.sizeDelta.x}",
            $"player {GameObject.FindGameObjectWithTag("Player").transform.position}  camera {Camera.main.transform.position}",
            "announce: " + GameObject.FindGameObjectWithTag("Announce").GetComponent<Text>().text,
        };
        foreach (Transform panel in GameObject.FindGameObjectWithTag("IdolContainer").transform)
        {
            if (panel.gameObject.activeSelf)
            {
                lines.Add("idol: " + panel.GetComponentInChildren<Text>().text);
            }
        }
        GameObject bolt = GameObject.FindGameObjectWithTag("Lightning");
        if (bolt != null)
        {
            lines.Add("lightning " + bolt.transform.position);
        }
        return string.Join("\n    ", lines.Select(l => l.Replace("\n", "\n        "))) + "\n";
    }
}
