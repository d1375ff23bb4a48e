using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean world: one temporary PERSISTENT_DATA_PATH for the run,
// the save and preferences deleted, the stand-in's objects cleared.
public abstract class World
{
    static readonly string DataPath = Path.Combine(Path.GetTempPath(), "timegame-tests-" + Environment.ProcessId);

    protected World()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Host.Reset();
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
