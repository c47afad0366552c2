/*
 * Main calls Start, then passes each line of standard input to Do until input ends or Engine.quit
 * is set. Do turns a line into changes to the static Input state and a set number of Engine.Step
 * calls of Dt each, so every command costs a known number of frames. Start has to run first,
 * because Do only finds objects that the Main scene has built.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: registers the scenes, loads Main, steps frames at a fixed rate and runs each typed line as
/// a player's action in the frame it is read.
/// </summary>
public static class Host
{
    /// <summary>
    /// One frame at 60 frames per second; every Step here uses it, so waits are counted in whole
    /// frames.
    /// </summary>
    public const float Dt = 1 / 60f;

    public static void Main()
    {
        Start();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Do(line);
        }
        if (!Engine.quit)
        {
            Application.Quit();
        }
    }

    public static void Start()
    {
        Engine.scenes["Main"] = Scenes.BuildMain;
        Engine.scenes["Game"] = Scenes.BuildGame;
        SceneManager.LoadScene("Main");
        // LoadScene only queues Main, so the first Step builds it at its end and the second runs
        // the new behaviours' Start and first Update.
        Engine.Step(Dt);
        Engine.Step(Dt);
    }

    /// <summary>
    /// A button's method name, "wait SECONDS", "drag PIXELS", "escape" or "show".
    /// </summary>
    public static void Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // A missing or unreadable number leaves amount at 0, so "wait" steps no frame and "drag"
        // presses and releases without moving.
        float.TryParse(words.ElementAtOrDefault(1), NumberStyles.Float, CultureInfo.InvariantCulture, out float amount);
        switch (words[0])
        {
            case "wait":
                // The frame count is rounded: wait 0.5 gives 30 frames and wait 1 gives 60; a quit
                // ends the loop early.
                for (int i = 0; i < Math.Round(amount / Dt) && !Engine.quit; i++)
                {
                    Engine.Step(Dt);
                }
                break;
            case "drag":
                // Presses at the screen centre (540, 960) for one frame so GetMouseButtonDown
                // fires, then moves amount/5 pixels in each of five frames (drag 100 ends at x
                // 640), then releases in a last frame for GetMouseButtonUp.
                Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                Input.mouseHeld = true;
                Engine.Step(Dt);
                for (int i = 0; i < 5; i++)
                {
                    Input.mousePosition.x += amount / 5;
                    Engine.Step(Dt);
                }
                Input.mouseHeld = false;
                Engine.Step(Dt);
                break;
            case "escape":
                // Step clears keysDown at its end, so Escape counts as pressed in this one frame
                // only.
                Input.keysDown.Add(KeyCode.Escape);
                Engine.Step(Dt);
                break;
            case "show":
                Show(GameObject.Find("Canvas").transform, "");
                UnityEngine.Object.FindObjectsOfType<Obstacle>().ToList().ForEach(b => Print("block", b, b.text));
                UnityEngine.Object.FindObjectsOfType<Star>().ToList().ForEach(s => Print("star", s, s.text));
                break;
            default:
                MonoBehaviour button = GameObject.Find("Managers").GetComponents<MonoBehaviour>()
                    .FirstOrDefault(b => b.GetType().GetMethod(words[0], Type.EmptyTypes) != null);
                // A method is clickable only while an active object carries its name, so a hidden
                // button answers "not on screen" and its method is not called.
                if (button == null || GameObject.Find(words[0]) == null)
                {
                    Console.WriteLine((button == null ? "unknown: " : "not on screen: ") + words[0]);
                    return;
                }
                button.GetType().GetMethod(words[0], Type.EmptyTypes).Invoke(button, null);
                // The click's frame, then the frame that draws its result (a loaded scene's Start runs there).
                Engine.Step(Dt);
                Engine.Step(Dt);
                break;
        }
    }

    /// <summary>
    /// Walks depth first; an inactive child is skipped with its whole subtree, and each level
    /// indents by two more spaces. A fill below 1 is appended, so 0.25 prints " 0.25".
    /// </summary>
    static void Show(Transform parent, string indent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject o = parent.GetChild(i).gameObject;
            if (o.activeSelf)
            {
                Text text = o.GetComponent<Text>();
                Image image = o.GetComponent<Image>();
                Console.WriteLine(indent + o.name + (text != null ? ": " + text.text : "")
                    + (image != null && image.sprite != null ? ": " + image.sprite.name : "")
                    + (image != null && image.fillAmount < 1 ? $" {image.fillAmount:0.00}" : ""));
                Show(o.transform, indent + "  ");
            }
        }
    }

    static void Print(string kind, Component c, TextMeshPro hp)
    {
        Console.WriteLine($"{kind} {hp.text} at x {c.transform.position.x:0.0}, y {c.transform.position.y:0.0}");
    }
}
