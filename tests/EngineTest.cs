using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a clean engine, with the host's scenes and prefabs, and a fresh prefs folder.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly Host Host = new Host { Paced = false };
    protected readonly string PrefsDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Host.Boot(PrefsDir);
    }

    /// <summary>The program starts again on the same prefs folder.</summary>
    protected void Restart(string scene = null)
    {
        Host.Boot(PrefsDir);
        if (scene != null) Host.Start(scene);
    }

    protected void Run(float seconds) => Host.Wait(seconds);

    public void Dispose()
    {
        try { Directory.Delete(PrefsDir, true); } catch (IOException) { }
    }
}
