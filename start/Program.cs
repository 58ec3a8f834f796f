// The start program: it does the engine's part. It builds the scene, then runs frames at
// Application.targetFrameRate and plays the player's typed lines, a command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    // An optional argument seeds the game's Random, so that a round can be played again.
    public static void Main(string[] args)
    {
        Scene.Build();
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
        Engine.Frame();
        string line;
        while (!Application.quitting && (line = Console.ReadLine()) != null) Do(line);
    }

    public static void Do(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        Console.WriteLine("> " + string.Join(" ", w));
        if (w[0] == "click" && w.Length == 2)
        {
            Click(w[1]);
            Frames(1);
        }
        else if (w[0] == "drag" && w.Length == 3)
        {
            // The finger goes down, moves DX along "Mouse X" every frame, and lifts in the last frame.
            Input.mouseX = float.Parse(w[1], CultureInfo.InvariantCulture);
            Input.mouseDown = true;
            Frames(Math.Max(2, Frames(w[2])) - 1);
            Input.mouseUp = true;
            Frames(1);
            Input.mouseX = 0f;
        }
        else if (w[0] == "key" && w.Length == 2)
        {
            Input.key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
            Frames(1);
        }
        else if (w[0] == "wait" && w.Length == 2) Frames(Frames(w[1]));
        else if (w[0] == "look") Look();
        else Console.WriteLine("commands: click NAME (or PARENT/NAME), drag DX SECONDS, key escape, wait SECONDS, look");
    }

    static int Frames(string seconds)
    {
        return (int)Math.Round(double.Parse(seconds, CultureInfo.InvariantCulture) * Application.targetFrameRate);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count && !Application.quitting; i++) Engine.Frame();
    }

    // Taps the active button or toggle of that name; a path such as 3/buy picks a child.
    static void Click(string path)
    {
        string[] names = path.Split('/');
        GameObject go = OnScreen().FirstOrDefault(o => o.name == names[0] && (names.Length > 1 || o.GetComponent<Button>() != null || o.GetComponent<Toggle>() != null));
        foreach (string name in names.Skip(1))
        {
            go = go == null ? null : go.transform.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(c => c.name == name && c.activeSelf);
        }
        if (go == null) Console.WriteLine("no button " + path + " on the screen");
        else if (go.GetComponent<Button>() != null) go.GetComponent<Button>().onClick.Invoke();
        else if (go.GetComponent<Toggle>() != null) go.GetComponent<Toggle>().isOn = !go.GetComponent<Toggle>().isOn;
    }

    // Prints what the screen shows: each active text with its string, then the active buttons and toggles.
    static void Look()
    {
        var buttons = new List<string>();
        foreach (GameObject go in OnScreen())
        {
            if (go.GetComponent<Text>() != null) Console.WriteLine("  " + go.name + ": " + go.GetComponent<Text>().text);
            if (go.GetComponent<Button>() != null) buttons.Add(go.name);
            if (go.GetComponent<Toggle>() != null) buttons.Add(go.name + (go.GetComponent<Toggle>().isOn ? "(on)" : "(off)"));
        }
        Console.WriteLine("  buttons: " + string.Join(" ", buttons));
    }

    static IEnumerable<GameObject> OnScreen()
    {
        return Active(GameObject.Find("Canvas"));
    }

    static IEnumerable<GameObject> Active(GameObject go)
    {
        if (!go.activeSelf) return Enumerable.Empty<GameObject>();
        return new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(t => Active(t.gameObject)));
    }
}
