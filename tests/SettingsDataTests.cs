/*
 * Unit tests of the data classes without a scene. They check that Words maps language codes to
 * menu strings and that PlayerPrefsManager writes levels, trains and completed levels as flat
 * strings in PlayerPrefs. They also check that AddLevel appends to the stored level list, and that
 * loading with missing keys gives defaults.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsDataTests : EngineTest
{
    [Fact]
    public void WordsGiveTheMenuStringsOfEachLanguage()
    {
        var words = new Words();
        Dictionary<string, string> eng = words.SelectLanguage("ENG");
        Dictionary<string, string> por = words.SelectLanguage("POR");
        Dictionary<string, string> esp = words.SelectLanguage("ESP");
        Assert.Equal("BACK", eng["Back"]);
        Assert.Equal("VOLTAR", por["Back"]);
        Assert.Equal("VOLVER", esp["Back"]);
        Assert.Equal("NÃO", por["No"]);
        // Portuguese has the same keys as English; the Spanish key set is not compared.
        Assert.Equal(eng.Keys, por.Keys);

        // An unknown code still gives the full key set, but every value is an empty string.
        Dictionary<string, string> unknown = words.SelectLanguage("XX");
        Assert.Equal(eng.Keys, unknown.Keys);
        Assert.All(unknown.Values, v => Assert.Equal(string.Empty, v));
    }

    [Fact]
    public void LevelsAreRecordsByBarAndFieldsBySemicolon()
    {
        var saved = new PlayerPrefsManager { SelectedLevelMap = "Stage_Ice_1", SelectedMapSkin = "ice", Language = "POR", languageName = "Portuguese", Train = "BARONESS", AudioOn = false, AudioVolume = 0.25f, CompletedLevels = new List<string> { "Stage_Country_1", "Stage_Ice_1" } };
        saved.levelContent.Add(new LevelContent { descritiveName = "A", identityWord = "country", mapText = "Stage_Country_1", locked = false, screenshot = "thumb_Country_1", star1 = true });
        saved.levelContent.Add(new LevelContent { descritiveName = "B", identityWord = "ice", mapText = "Stage_Ice_1", locked = true, screenshot = "thumb_Ice_1" });
        saved.trainContent.Add(new TrainContent { descritiveName = "MAD BARON", prefabName = "prf_MadBaron", screenshot = "thumb_MadBaron", selected = true });
        saved.SavePlayerPrefs();

        // Records are joined with '|'. Each record holds descritiveName, identityWord, mapText,
        // locked and screenshot, then three booleans of which the first is star1. Booleans are
        // written as True or False.
        Assert.Equal("A;country;Stage_Country_1;False;thumb_Country_1;True;False;False|B;ice;Stage_Ice_1;True;thumb_Ice_1;False;False;False",
            PlayerPrefs.GetString("levelContent"));
        // The train record order is name, prefab, an unset boolean, screenshot, and then selected.
        Assert.Equal("MAD BARON;prf_MadBaron;False;thumb_MadBaron;True", PlayerPrefs.GetString("trainContent"));
        Assert.Equal("Stage_Country_1;Stage_Ice_1", PlayerPrefs.GetString("CompletedLevels"));

        // A fresh manager's AddLevel adds to the stored string instead of replacing it, so the
        // reload below lists A, B and then C.
        new PlayerPrefsManager().AddLevel(new List<LevelContent> { new LevelContent { descritiveName = "C", identityWord = "moon", mapText = "Stage_Moon_1", screenshot = "thumb_Moon_1" } });
        var loaded = new PlayerPrefsManager();
        loaded.LoadPlayerPrefs();
        Assert.Equal(new[] { "A", "B", "C" }, loaded.levelContent.Select(l => l.descritiveName));
        Assert.Equal(new[] { "Stage_Country_1", "Stage_Ice_1" }, loaded.CompletedLevels);
        Assert.True(loaded.levelContent[0].star1);
        Assert.True(loaded.levelContent[1].locked);
        Assert.Equal("moon", loaded.levelContent[2].identityWord);
        Assert.Equal(("POR", "Portuguese", "BARONESS", false, 0.25f), (loaded.Language, loaded.languageName, loaded.Train, loaded.AudioOn, loaded.AudioVolume));
    }

    [Fact]
    public void MissingKeysFallBackToDefaults()
    {
        var loaded = new PlayerPrefsManager { SelectedMapSkin = "desert" };
        loaded.LoadPlayerPrefs();
        // With no stored skin, loading keeps the value already set on the object.
        Assert.Equal("desert", loaded.SelectedMapSkin);
        // The defaults are English, audio on at volume 0.5, and no infinite coal.
        Assert.Equal(("ENG", "English", true, 0.5f, false), (loaded.Language, loaded.languageName, loaded.AudioOn, loaded.AudioVolume, loaded.InfiniteCoal));
        Assert.Empty(loaded.levelContent);

        new PlayerPrefsManager().AddLevel(new List<LevelContent> { new LevelContent { descritiveName = "C", identityWord = "moon", mapText = "Stage_Moon_1", screenshot = "thumb_Moon_1" } });
        // Appending to an empty list leaves a leading '|', and the load below skips the empty
        // record, giving one level.
        Assert.StartsWith("|C;moon;", PlayerPrefs.GetString("levelContent"));
        loaded.LoadPlayerPrefs();
        Assert.Equal("C", Assert.Single(loaded.levelContent).descritiveName);
    }
}
