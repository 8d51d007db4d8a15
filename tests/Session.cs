using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/** Plays the example's scenes as a user types, on levels a test writes, with saved values of its own. */
internal static class Session
{
    private static string folder;
    private static StringWriter output;

    /** A new folder of levels and a new saved-values file. */
    public static void New()
    {
        // A fresh temp folder each time, so saved progress never carries over between tests.
        folder = Directory.CreateTempSubdirectory("runner").FullName;
        PlayerPrefs.path = Path.Combine(folder, "PlayerPrefs.txt");
    }

    public static void Level(string name, params string[] rows)
    {
        File.WriteAllLines(Path.Combine(folder, name + ".txt"), rows);
    }

    /** Starts the program, as after a restart. */
    public static void Open()
    {
        output = new StringWriter();
        // Debug.Log writes to Console, so Output holds every log line. Console is shared by the
        // whole process, one reason tests run one at a time.
        Console.SetOut(output);
        Example.Open(folder);
    }

    /** A new start on level 1-1 with these rows, clicked through to the Game. */
    public static void Play(params string[] rows)
    {
        New();
        Level("1-1", rows);
        Open();
        Run("click Play", "click 1-1");
    }

    /** Runs the commands; answers the last status line. */
    public static string Run(params string[] commands)
    {
        // Null when no command is given.
        string status = null;
        foreach (string command in commands)
        {
            status = Example.Run(command);
        }
        return status;
    }

    /** What was printed since the start. */
    public static string Output
    {
        get { return output.ToString(); }
    }

    public static Player Runner
    {
        // Throws unless exactly one Player exists.
        get { return UnityEngine.Object.FindObjectsOfType<Player>().Single(); }
    }

    public static T Find<T>()
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Single();
    }

    /** The runner's highest y over the frames. */
    public static float MaxHeight(int frames)
    {
        // Frames must be at least 1; Max throws on an empty sequence.
        return Enumerable.Range(0, frames).Max(frame => Step(Runner).y);
    }

    private static Vector2 Step(Player runner)
    {
        Run("frames 1");
        return runner.GetPosition();
    }
}
