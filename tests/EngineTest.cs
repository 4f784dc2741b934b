using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a clean engine, with the host's scenes and prefabs, a fresh prefs folder,
/// no store from an earlier test and no product marked paid.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly Host Host = new Host { Paced = false };
    protected readonly string PrefsDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Host.Boot(PrefsDir);
        foreach (string name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(Purchaser).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Purchaser.kProductIDNonConsumable = "infinitecoal";
        UnityPurchasing.ClearPaidForTest();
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
