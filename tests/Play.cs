/*
 * Test helpers open a scene by build index, feed it the example's text commands through Game, and
 * read the result back by object name. Heard also captures what those commands print.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scenes as a player would, through the example's own commands.</summary>
static class Play
{
    public static void Racing() => Run(1, "wait 3.5", "touch Player Ground");

    public static void StartLap() => Game.Run("touch Player Finish", "wait 0.1", "untouch Player Finish", "wait 0.1");

    /// <summary>
    /// Passes Checkpoint before Finish and leaves Player still touching Finish.
    /// </summary>
    public static void FinishLap() => Game.Run("touch Player Checkpoint", "wait 0.1", "untouch Player Checkpoint", "touch Player Finish", "wait 0.1");

    public static void Run(int scene, params string[] commands)
    {
        Game.Open(scene);
        Game.Run(commands);
    }

    /// <summary>
    /// GameObject.Find returns null when no active object has this name, so a missing object shows
    /// up here as a NullReferenceException.
    /// </summary>
    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static string Text(string name) => Get<TextMeshProUGUI>(name).text;

    public static bool Shows(string name) => GameObject.Find(name) != null;

    public static int Scene => SceneManager.GetActiveScene().buildIndex;

    public static int Count(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    public static bool Near(Vector3 a, Vector3 b, float within = 0.01f) => Vector3.Distance(a, b) < within;

    public static string Heard(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        // The console writer is process-wide; finally restores it even when a command throws, and
        // only text written meanwhile is returned.
        Console.SetOut(output);
        try
        {
            Game.Run(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
