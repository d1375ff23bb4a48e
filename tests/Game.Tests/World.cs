using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean world: one temporary PERSISTENT_DATA_PATH for the run,
// the save and preferences deleted, the stand-in's objects cleared. The game is played
// through the start: its scenes, its commands.
public abstract class World
{
    /// <summary>
    /// The process id keeps separate test processes apart. All tests in one process share this
    /// folder, so the constructor empties it.
    /// </summary>
    static readonly string DataPath = Path.Combine(Path.GetTempPath(), "timegame-tests-" + Environment.ProcessId);

    protected World()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Host.Reset();
        if (Directory.Exists(DataPath))
        {
            // Deleted and recreated so each test starts with an empty folder. The Exists check is
            // needed because Directory.Delete throws on a missing path.
            Directory.Delete(DataPath, true);
        }
        Directory.CreateDirectory(DataPath);
    }

    // Starts the program with that typed input; with none, the menu after its first frame.
    protected static string Start(string input = "")
    {
        Console.SetIn(new StringReader(input));
        return Capture(() => Program.Main(new string[0]));
    }

    // Starts from a save at that checkpoint and continues into its level.
    protected static string Continue(int checkpoint, params int[] upgrades)
    {
        // An upgrade list whose length is not three, including none, is saved as three zeros.
        SaveSystem.SaveGame(checkpoint, upgrades.Length == 3 ? upgrades : new int[3]);
        return Start() + Play("show", "click continueBtn", "wait 3.1");
    }

    // Into level 4, the first play level, from the checkpoint before it.
    protected static string PlayLevel(params int[] upgrades)
    {
        return Continue(3, upgrades) + Play("K", "wait 3.1");
    }

    protected static string Play(params string[] commands)
    {
        return Capture(() =>
        {
            foreach (string command in commands)
            {
                Program.Play(command);
            }
        });
    }

    protected static string Show() { return Play("show"); }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    // The first object of that name in the active scene.
    protected static GameObject Named(string name)
    {
        // The search is depth first in root order. A missing name returns null, so callers
        // dereferencing the result throw.
        return Named(SceneManager.GetActiveScene().GetRootGameObjects().Select(root => root.transform), name)?.gameObject;
    }

    static Transform Named(IEnumerable<Transform> items, string name)
    {
        foreach (Transform item in items)
        {
            // An item is checked before its children, so a parent wins over a child of the same
            // name.
            Transform found = item.name == name ? item : Named(Enumerable.Range(0, item.childCount).Select(item.GetChild), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    protected static Vector2 PlayerAt() { return Find<PlayerController>().transform.position; }

    protected static string Capture(Action run)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            run();
        }
        finally
        {
            // Restored in finally so a failing run does not leave later output going into a
            // discarded writer.
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
