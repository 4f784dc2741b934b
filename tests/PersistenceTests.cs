/*
 * Checks that AppHolderData written with SavePlayerPrefs comes back after restarts: fresh data has
 * nine levels with only the first unlocked and three trains, and a chosen train and one unlocked
 * level reload unchanged.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PersistenceTests : EngineTest
{
    [Fact]
    public void SavedSettingsAndProgressSurviveARestart()
    {
        AppHolderData.CreateNew();
        Restart();
        AppHolderData first = AppHolderData.TryGet();
        Assert.Equal(9, first.levelContent.Count);
        Assert.Equal(new[] { false, true, true, true, true, true, true, true, true }, first.levelContent.Select(l => l.locked));
        Assert.Equal(3, first.trainContent.Count);

        first.SelectedTrain = "BARONESS";
        first.levelContent[1].locked = false;
        first.SavePlayerPrefs();

        Restart();
        AppHolderData again = AppHolderData.TryGet();
        Assert.Equal("BARONESS", again.SelectedTrain);
        Assert.Equal(9, again.levelContent.Count);
        Assert.False(again.levelContent[1].locked);
        // Only level 1 was unlocked, so level 2 must stay locked.
        Assert.True(again.levelContent[2].locked);
        Assert.Equal(new[] { "MAD BARON", "BARONESS", "HIROSHI" }, again.trainContent.Select(t => t.descritiveName));

        Restart();
        // A second object with the GameController tag does not change what TryGet returns.
        new GameObject("Other").tag = "GameController";
        Assert.Equal("BARONESS", AppHolderData.TryGet().SelectedTrain);
    }
}
