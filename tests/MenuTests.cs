/*
 * Drives the main menu scene through the host by clicking named objects and then reading Text,
 * Toggle, RawImage alpha and RectTransform position off the objects found at those paths. Every
 * test starts the "Settings" scene first, and Restart reloads it so that later asserts can only
 * pass if values were saved. The tests cover screen navigation, the saving of language, audio and
 * volume, stage paging and launch, train choice, the quit confirmation and the translated audio
 * label.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : EngineTest
{
    /// <summary>
    /// Paths of the three language toggles, filtered with IsOn to check that exactly one is on.
    /// </summary>
    static readonly string[] Languages = { "tgl_english", "tgl_portuguese", "tgl_spanish" };

    /// <summary>
    /// Clicks and then runs 0.1 s of game time, so the next screen is in place before any
    /// GameObject.Find.
    /// </summary>
    void Open(string button)
    {
        Host.Click(button);
        Run(0.1f);
    }

    static string TextOf(string path) => GameObject.Find(path).GetComponent<Text>().text;
    static bool IsOn(string path) => GameObject.Find(path).GetComponent<Toggle>().isOn;
    static float Alpha(string path) => GameObject.Find(path).GetComponent<RawImage>().color.a;
    static float Y(string path) => GameObject.Find(path).GetComponent<RectTransform>().anchoredPosition.y;
    /// <summary>
    /// Labels of the three stage buttons on the current page, in button order.
    /// </summary>
    static string[] StageNames() => new[] { 1, 2, 3 }.Select(i => TextOf("btn_stage" + i + "/Text")).ToArray();

    [Fact]
    public void MainMenuButtonsOpenTheirScreens()
    {
        Host.Start("Settings");
        string shown = Host.Show();
        // "\\n" in these literals is a backslash followed by n, matching the escaped form that
        // Show prints rather than a real line break.
        foreach (string text in new[] { "LEVEL\\nSELECTION", "TRAIN\\nSELECTION", "SETTINGS", "SHOP", "QUIT GAME" })
            Assert.Contains("text=\"" + text + "\"", shown);

        // Each pair is a menu button and an object expected only on the screen that button opens.
        var screens = new[] { ("btn_stages", "btn_stage1"), ("btn_trains", "btn_train1"), ("btn_settings", "sld_volume"), ("btn_shop", "btn_buy"), ("btn_quit", "btn_yes") };
        foreach (var (button, item) in screens)
        {
            Open(button);
            Assert.NotNull(GameObject.Find(item));
            // With btn_stages gone, the main menu has been left.
            Assert.Null(GameObject.Find("btn_stages"));
            // Quit is last in the list and its screen is left with its own no button (covered in
            // QuitAsksFirst), so the loop stops there without pressing back.
            if (button == "btn_quit") break;
            Open("btn_back");
            Assert.NotNull(GameObject.Find("btn_stages"));
        }
    }

    [Fact]
    public void ChosenLanguageAudioAndVolumeSurviveARestart()
    {
        Host.Start("Settings");
        GameObject.Find("Canvas").AddComponent<ToggleGroup>();
        Open("btn_settings");
        Host.Click("tgl_portuguese");
        // Choosing Portuguese leaves that toggle as the only one on.
        Assert.Equal(new[] { "tgl_portuguese" }, Languages.Where(IsOn));
        // Audio starts on, so this click turns it off, which is what the assert after the restart
        // expects.
        Host.Click("onoff_Audio");
        Host.Execute("set sld_volume 0.8");
        Open("btn_back");
        // The main menu label is already translated on returning, before any restart.
        Assert.Equal("CONFIGURAR", TextOf("btn_settings/Text"));

        Restart("Settings");
        Assert.Equal("SAIR DO JOGO", TextOf("btn_quit/Text"));
        // The last argument is a precision of 3 decimal places.
        Assert.Equal(0.8f, AudioListener.volume, 3);
        Open("btn_settings");
        Assert.Equal(new[] { "tgl_portuguese" }, Languages.Where(IsOn));
        Assert.False(IsOn("onoff_Audio"));
        Assert.Equal(0.8f, GameObject.Find("sld_volume").GetComponent<Slider>().value, 3);
        Assert.Equal("VOLTAR", TextOf("btn_back/Text"));
    }

    [Fact]
    public void StageSelectPagesThroughAllStagesAndStartsAnUnlockedOne()
    {
        // GamePlay is registered with a builder that does nothing, so starting a stage only has to
        // switch scenes.
        Engine.RegisterScene("GamePlay", () => { });
        Host.Start("Settings");
        Open("btn_stages");
        // The third name holds real line breaks, unlike the escaped ones in Show output.
        Assert.Equal(new[] { "BIRDS WHISTLE", "RUNNING THE FIELDS", "OLD TRAIN\nCROSS A FARM\nE YA E YA OH" }, StageNames());
        Assert.Equal("thumb_Country_2", GameObject.Find("btn_stage2/Thumbnail").GetComponent<RawImage>().texture.name);
        // A lock alpha of 0 means unlocked: only stage 1 starts open.
        Assert.Equal(new[] { 0f, 1f, 1f }, new[] { 1, 2, 3 }.Select(i => Alpha("btn_stage" + i + "/icoLock")));
        Assert.All(new[] { "Star1on", "Star2on", "Star3on" }, star => Assert.Equal(0f, Alpha("btn_stage1/" + star)));
        // A y above 1000 is how a paging button is hidden off screen; -20 is its shown position.
        Assert.True(Y("btn_previous") > 1000);
        Assert.Equal(-20f, Y("btn_next"));

        var names = new List<string>(StageNames());
        Host.Click("btn_next");
        names.AddRange(StageNames());
        Assert.Equal(-20f, Y("btn_previous"));
        Host.Click("btn_next");
        names.AddRange(StageNames());
        Assert.True(Y("btn_next") > 1000);
        // Three pages of three together must equal every stored level name in order, so there are
        // no gaps and no repeats.
        Assert.Equal(AppHolderData.TryGet().levelContent.Select(l => l.descritiveName), names);
        Assert.Equal("thumb_Desert_3", GameObject.Find("btn_stage3/Thumbnail").GetComponent<RawImage>().texture.name);
        Host.Click("btn_previous");
        Host.Click("btn_previous");
        Assert.Equal("BIRDS WHISTLE", StageNames()[0]);

        // Stage 2 is locked, so clicking it keeps the menu scene and its buttons.
        Open("btn_stage2");
        Assert.Equal("Settings", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("btn_stage2"));

        Open("btn_stage1");
        Assert.Equal("GamePlay", SceneManager.GetActiveScene().name);
        AppHolderData data = AppHolderData.TryGet();
        Assert.Equal("Stage_Country_1", data.SelectedLevelMap);
        Assert.Equal("country", data.SelectedMapSkin);
        // The first stage has index 0.
        Assert.Equal(0, data.actualLevelIndex);
    }

    [Fact]
    public void ChosenTrainIsCheckedSavedAndKeptAfterARestart()
    {
        Host.Start("Settings");
        Open("btn_trains");
        // Train 2 is chosen before train 1, so the second round proves that a change is saved and
        // not just the starting choice.
        foreach (var (button, train) in new[] { ("btn_train2", "BARONESS"), ("btn_train1", "MAD BARON") })
        {
            Host.Click(button);
            Assert.Equal(train, PlayerPrefs.GetString("Train"));
            Restart("Settings");
            Open("btn_trains");
            // After the restart, only the clicked button shows its check icon.
            Assert.Equal(new[] { button }, new[] { "btn_train1", "btn_train2", "btn_train3" }.Where(b => Alpha(b + "/icoChecked") == 1f));
        }
    }

    [Fact]
    public void QuitAsksFirst()
    {
        Host.Start("Settings");
        Open("btn_quit");
        Assert.Equal("NO", TextOf("btn_no/Text"));
        Open("btn_no");
        Assert.Null(GameObject.Find("btn_yes"));
        Assert.NotNull(GameObject.Find("btn_quit"));

        Open("btn_quit");
        Assert.False(Host.Execute("click btn_yes"));
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void AudioLabelShowsTheOffAndOnTexts()
    {
        Host.Start("Settings");
        Open("btn_settings");
        // Audio starts on, with the English label.
        Assert.Equal("ON", TextOf("onoff_Audio/Label"));
        Host.Click("onoff_Audio");
        Assert.Equal("OFF", TextOf("onoff_Audio/Label"));
        Host.Click("tgl_portuguese");
        Open("btn_back");
        Open("btn_settings");
        // The label is read after reopening the settings screen in Portuguese.
        Assert.Equal("DESLIGADO", TextOf("onoff_Audio/Label"));
        Host.Click("onoff_Audio");
        Assert.Equal("LIGADO", TextOf("onoff_Audio/Label"));
    }
}
