// The host's part, as the Unity scene and its buttons would play it: builds the objects that the
// scripts reference (no art), runs frames on the engine stand-in, turns typed commands into the
// handlers that the buttons call and prints the screen as text.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Two seconds are 100 steps of 0.02, so a command's effects are settled before the screen is
// printed here and after each command below.
Host host = Host.Build();
Console.Write(host.Screen());
string line;
// Ends when ReadLine gives null at the end of input, or on a line that reads quit once trimmed;
// any other line, an empty one included, goes to Do.
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    host.Do(line);
    // Anything a handler schedules with Invoke to run within these two seconds has run before the
    // screen is printed.
    host.Run(2);
    Console.Write(host.Screen());
}

public class Host
{
    public gameManager game;
    public audiocontroller audio;

    /// <summary>
    /// Begins a fresh scene, builds it and runs its first frame.
    /// </summary>
    public static Host Build()
    {
        Engine.NewScene();
        new GameObject("app").AddComponent<AppManager>();
        Host host = new Host();
        GameObject sound = new GameObject("audio");
        host.audio = sound.AddComponent<audiocontroller>();
        host.audio.aud = sound.AddComponent<AudioSource>();
        host.audio.bg = sound.AddComponent<AudioSource>();
        // bg gets the music clip and starts playing here, so the screen shows music on at launch.
        host.audio.bg.clip = new AudioClip { name = "music" };
        host.audio.bg.Play();
        gameManager g = host.game = new GameObject("game").AddComponent<gameManager>();
        g.button = new AudioClip { name = "button" };
        g.set = new AudioClip { name = "set" };
        g.cubeManager = Grid("board");
        g.modelManager = Grid("target");
        // Each tool button starts on its rest point, at x 6 and y 0 to 4 for red, yellow, green,
        // blue and white.
        g.redPos = Rest(0, out g.redButton);
        g.yellowPos = Rest(1, out g.yellowButton);
        g.greenPos = Rest(2, out g.greenButton);
        g.bluePos = Rest(3, out g.blueButton);
        g.whitePos = Rest(4, out g.whiteButton);
        g.resetButton = new GameObject("reset");
        g.startPanel = new GameObject("start");
        g.levelPanel = new GameObject("levels");
        // One entry per level in table order, so level k sits at child k-1 of the level panel,
        // with its label at child 0 and its lock at child 1, as Locked reads them.
        foreach (InputDataEntry entry in AppManager.Instance.idel)
        {
            GameObject level = Child("level " + entry.level, g.levelPanel, true);
            Child("label", level, true);
            Child("lock", level, true);
        }
        g.gamePanel = Child("game", null, false);
        g.winPanel = Child("win", null, false);
        g.mask = new GameObject("mask");
        g.mask.AddComponent<Image>();
        g.mask.AddComponent<mask>();
        g.mask.SetActive(false);
        // This first step runs Start and then Update for scripts on active objects; the mask's
        // script waits, because its object is hidden.
        Engine.Step(0.02f);
        return host;
    }

    static GameObject Child(string name, GameObject parent, bool active)
    {
        GameObject o = new GameObject(name);
        o.transform.SetParent(parent?.transform);
        o.SetActive(active);
        return o;
    }

    static GameObject Grid(string name)
    {
        GameObject grid = new GameObject(name);
        // 25 cells form the 5 by 5 grid, numbered row by row. Each cell's four hidden children
        // keep the order red, yellow, green, blue, which Row maps to index 0 to 3 of "rygb".
        for (int i = 0; i < 25; i++)
        {
            GameObject cell = Child("cell " + i, grid, true);
            foreach (string colour in new[] { "red", "yellow", "green", "blue" })
            {
                Child(colour, cell, false);
            }
        }
        return grid;
    }

    static Transform Rest(float y, out GameObject button)
    {
        Transform rest = new GameObject("rest").transform;
        rest.position = new Vector3(6, y, 0);
        button = new GameObject("tool");
        button.transform.position = rest.position;
        return rest;
    }

    public void Run(float seconds)
    {
        // The step count is seconds over 0.02, rounded: 2 gives 100 steps and 0.5 gives 25.
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++)
        {
            Engine.Step(0.02f);
        }
    }

    public bool Locked(int level)
    {
        // A shown lock means locked. A level outside 1 to the level count, such as the -1 that Do
        // passes for a missing number, makes the list index throw.
        return game.levelPanel.transform.GetChild(level - 1).GetChild(1).gameObject.activeSelf;
    }

    public void Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // n is -1 when the second word is missing or is not an integer; level and paint receive it
        // unchanged.
        int n = words.Length > 1 && int.TryParse(words[1], out int v) ? v : -1;
        try
        {
            // An empty line has no first word, so the null falls to the default case.
            switch (words.FirstOrDefault())
            {
                case "start": game.startSelected(); break;
                case "level":
                    if (Locked(n)) Console.WriteLine("locked");
                    else game.levelSelected(n);
                    break;
                case "red": game.SetRed(); break;
                case "yellow": game.SetYellow(); break;
                case "green": game.SetGreen(); break;
                case "blue": game.SetBlue(); break;
                case "clear": game.SetClear(); break;
                case "paint": game.ChangeColor(n); break;
                case "reset": game.Reset(); break;
                case "prev": game.PreviousLevel(); break;
                case "back": game.Back(); break;
                case "save": game.InsertJson(""); break;
                case "mute": audio.Mute(); break;
                case "music": audio.Play(); break;
                default: Console.WriteLine("unknown command"); break;
            }
        }
        catch (Exception e)
        {
            // Handlers are called directly, not through the engine's Call, so their exceptions
            // land here; they are printed and the loop goes on.
            Console.Error.WriteLine(e);
        }
    }

    /// <summary>
    /// One grid row as letters: r, y, g, b for the shown child, '.' for none.
    /// </summary>
    public static string Row(GameObject grid, int row)
    {
        // Reads cells row*5 to row*5+4, so row 2 reads cells 10 to 14. If several children of one
        // cell were shown, the lowest index would win.
        return string.Concat(Enumerable.Range(row * 5, 5).Select(i => Enumerable.Range(0, 4)
            .Where(k => grid.transform.GetChild(i).GetChild(k).gameObject.activeSelf)
            .Select(k => "rygb"[k]).DefaultIfEmpty('.').First()));
    }

    public string Screen()
    {
        gameManager g = game;
        var panels = new[] { (g.startPanel, "start"), (g.levelPanel, "levels"), (g.gamePanel, "game"), (g.winPanel, "win") };
        string tool = g.isred ? "red" : g.isyellow ? "yellow" : g.isgreen ? "green" : g.isblue ? "blue" : g.isclear ? "clear" : "none";
        string screen = "panel: " + string.Join(" ", panels.Where(p => p.Item1.activeSelf).Select(p => p.Item2))
            + "  tool: " + tool
            + "  unlocked: " + g.maxLevel
            + "  locked: " + string.Join(" ", Enumerable.Range(1, g.levelPanel.transform.childCount).Where(Locked))
            + "  music: " + (audio.bg.isPlaying ? "on" : "off") + "\ntarget  board\n";
        for (int r = 0; r < 5; r++)
        {
            screen += Row(g.modelManager, r) + "   " + Row(g.cubeManager, r) + "\n";
        }
        return screen;
    }
}
