/*
 * Drives the game from text commands in place of devices and physics. Open registers the three
 * scene builders once, clears input and asks for a scene. It then runs one zero-length frame,
 * which ends with the scene load step. Run drops '#' remarks, splits each command on spaces and
 * hands the words to Do. Do runs 1/60-second frames, presses bound inputs, sends messages, starts
 * or ends collider contacts, moves objects or prints the state through Show.
 */
using System;
using System.Globalization;
using System.Linq;
using Ghosts;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part: registers the scenes, runs frames at 60 a second and carries out the commands that stand
/// for the devices and the physics engine.
/// </summary>
public static class Game
{
    public const string Help = "commands: wait SECONDS | press PATH | send OBJECT MESSAGE [X Y] | touch A B | untouch A B | place OBJECT X Y Z | show";

    public static void Open(int scene)
    {
        // No scenes means the builders are not registered yet, so a second Open does not add them
        // again.
        if (SceneManager.sceneCountInBuildSettings == 0)
        {
            SceneManager.AddScene("Menu", Scenes.Menu);
            SceneManager.AddScene("Level", Scenes.Level);
            SceneManager.AddScene("Level2D", Scenes.Level2D);
        }
        // Empties the list of enabled actions, so actions enabled in an earlier session no longer
        // respond to press.
        InputDevices.Reset();
        SceneManager.LoadScene(scene);
        Engine.Frame(0f);
    }

    public static void Run(params string[] commands)
    {
        // Text after '#' is dropped and runs of spaces collapse: "wait 1.5  # settle" gives
        // ["wait", "1.5"]; a blank line gives no words, which Do's null case skips.
        foreach (var command in commands)
            Do(command.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    static void Do(string[] w)
    {
        // Too few words throw IndexOutOfRangeException and a bad number throws FormatException;
        // Program prints the message and reads on.
        switch (w.FirstOrDefault())
        {
            case "wait":
                // Seconds are rounded to whole 60 Hz frames: wait 0.5 runs 30 frames, while wait
                // 0.005 gives 0.3 and runs none.
                for (int frames = (int)Math.Round(Number(w[1]) * 60); frames > 0; frames--)
                    Engine.Frame(1f / 60f);
                break;
            case "press":
                InputDevices.Press(w[1]);
                break;
            case "send":
                // A Vector2 needs both X and Y, five words in all; otherwise the value is the
                // float 1, and the receiver must Get that same type.
                Find(w[1]).SendMessage(w[2], new InputValue(w.Length > 4 ? new Vector2(Number(w[3]), Number(w[4])) : 1f));
                break;
            case "touch":
                Touch(Find(w[1]).GetComponent<Collider>(), Find(w[2]).GetComponent<Collider>());
                break;
            case "untouch":
                Physics.Untouch(Find(w[1]).GetComponent<Collider>(), Find(w[2]).GetComponent<Collider>());
                break;
            case "place":
                Find(w[1]).transform.position = new Vector3(Number(w[2]), Number(w[3]), Number(w[4]));
                break;
            case "show":
                Show();
                break;
            case null:
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    /// <summary>A collision meets the second collider below the first, as a ray down from the first finds it.</summary>
    static void Touch(Collider a, Collider b)
    {
        // The ray runs along a's down for up to 100 units; if it misses b, b's position and a's up
        // serve as contact point and normal.
        if (!b.Raycast(new Ray(a.transform.position, -a.transform.up), out RaycastHit hit, 100f))
            hit = new RaycastHit { point = b.transform.position, normal = a.transform.up };
        Physics.Touch(a, b, hit.point, hit.normal);
    }

    static void Show()
    {
        var scene = SceneManager.GetActiveScene();
        Console.WriteLine($"scene {scene.buildIndex} {scene.name}");
        var ui = GameObject.Find("UI");
        if (ui)
            Console.WriteLine("ui:" + Describe(ui.transform));
        var player = GameObject.FindWithTag("Player");
        if (player)
        {
            var velocity = player.GetComponent<Rigidbody>()?.velocity ?? player.GetComponent<Rigidbody2D>().velocity;
            var grounded = player.GetComponent<SkatingMomentumTransfer>()?.Grounded == true ? " grounded" : "";
            Console.WriteLine($"player {player.transform.position} velocity {velocity}{grounded}");
        }
        if (Camera.main)
            Console.WriteLine($"camera {Camera.main.transform.position}");
        foreach (var ghost in UnityEngine.Object.FindObjectsOfType<GhostBody>())
            Console.WriteLine($"ghost {ghost.name} {ghost.transform.position}");
    }

    /// <summary>
    /// Walks active children depth first, each as a space, its name, its value and its own
    /// children, e.g. " HUD Countdown="3" BarL=0.50".
    /// </summary>
    static string Describe(Transform parent) => string.Concat(parent.Cast<Transform>().Where(t => t.gameObject.activeSelf)
        .Select(t => " " + t.name + Value(t) + Describe(t)));

    static string Value(Transform t) =>
        t.GetComponent<TextMeshProUGUI>() is { } text ? $"=\"{text.text}\"" : t.GetComponent<Image>() is { } bar ? $"={bar.fillAmount:F2}" : "";

    static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object named " + name);

    /// <summary>
    /// Invariant culture, so "1.5" parses the same whatever the machine's locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
