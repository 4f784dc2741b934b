using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The shop as a player meets it: the stand-in shop server on a free loopback port, the game's
/// fixed shop address pointed at it by the proxy, and the billing stand-in answering unpaid unless marked.</summary>
public class ShopTests : EngineTest, IDisposable
{
    /// <summary>
    /// Port 0 lets the system pick a free port, which LocalEndpoint then reports.
    /// </summary>
    readonly TcpListener server = ShopServer.Start(0);

    public ShopTests()
    {
        Host.Paced = true;
        // DefaultProxy is process-wide, so every request from the game goes to this test's server.
        HttpClient.DefaultProxy = new WebProxy("http://" + server.LocalEndpoint);
    }

    public new void Dispose()
    {
        server.Stop();
        base.Dispose();
    }

    /// <summary>
    /// The language, when given, is set through the settings toggles before the shop opens. Pass
    /// served as false when the server is stopped, since the thumbnail would never arrive and a
    /// single short run is enough.
    /// </summary>
    void OpenShop(string language = null, bool served = true)
    {
        Host.Start("Settings");
        if (language != null)
        {
            Click("btn_settings");
            Click("tgl_" + language);
            Click("btn_back");
        }
        Click("btn_shop");
        if (served) RunUntil(ThumbShown);
        else Run(0.1f);
    }

    /// <summary>The host's click command: the press, then one frame.</summary>
    void Click(string path) => Host.Execute("click " + path);

    static bool ThumbShown() => GameObject.Find("img_shop_thumb").GetComponent<RawImage>().texture != null;

    /// <summary>Paced frames until the condition holds (downloads must finish within the game's time-outs).</summary>
    void RunUntil(Func<bool> done)
    {
        // This allows at most 100 frames of 0.05 s, which is 5 s of game time. It returns quietly
        // if the condition never holds, leaving the failure to the next assert.
        for (int i = 0; i < 100 && !done(); i++) Run(0.05f);
    }

    void ShowsItem(string name, string description, string price, int thumbWidth)
    {
        string screen = Host.Show();
        Assert.Contains("text=\"" + name + "\"", screen);
        Assert.Contains("text=\"" + description + "\"", screen);
        Assert.Contains("text=\"" + price + "\"", screen);
        // The thumbnail widths 2, 3, 4 and 5 differ per item, so the width proves which image was
        // downloaded.
        Assert.Equal(thumbWidth, GameObject.Find("img_shop_thumb").GetComponent<RawImage>().texture.width);
    }

    /// <summary>
    /// Same rule as the menu paging: a y above 1000 means moved off screen.
    /// </summary>
    static bool Hidden(string path) => GameObject.Find(path).GetComponent<RectTransform>().anchoredPosition.y > 1000;
    static string ConfirmText => GameObject.Find("window_confirm/txtConfirm").GetComponent<Text>().text;
    /// <summary>
    /// Bought bundles are stored at persistentDataPath/skin/&lt;identity word&gt;.
    /// </summary>
    static string SavedBundle(string word) => Path.Combine(Application.persistentDataPath, "skin", word);

    void BuyShownStage()
    {
        Click("btn_buy");
        Click("window_confirm/prf_button_yes");
        // Closing the confirm window is taken as the end of the purchase and download.
        RunUntil(() => GameObject.Find("window_confirm") == null);
    }

    [Fact]
    public void BrowsingShowsEachCategoryPageByPage()
    {
        Host.Start("Settings");
        Click("btn_shop");
        // Both waiting messages are on screen at once, before any frame has run.
        Assert.Contains("text=\"CONNECTING TO SERVER\"", Host.Show());
        Assert.Contains("text=\"PLEASE WAIT\"", Host.Show());

        RunUntil(ThumbShown);
        ShowsItem("Ghost Rain", "Three stages in the rain.\\nMind the ghosts!", "0.99", 2);
        Assert.True(Hidden("btn_shop_previous"));
        Assert.False(Hidden("btn_shop_next"));

        Click("btn_shop_next");
        ShowsItem("Sand Storm", "Three stages over the dunes.", "1.49", 3);
        Assert.False(Hidden("btn_shop_previous"));
        Assert.True(Hidden("btn_shop_next"));
        Click("btn_shop_previous");
        ShowsItem("Ghost Rain", "Three stages in the rain.\\nMind the ghosts!", "0.99", 2);

        Click("btn_shop_trains");
        ShowsItem("Ghost Train", "A train from the other side.", "0.99", 4);
        // Categories with a single item hide both paging buttons.
        Assert.True(Hidden("btn_shop_previous") && Hidden("btn_shop_next"));
        Click("btn_shop_items");
        ShowsItem("Infinite Coal", "The coal never runs out.", "1.99", 5);
        Assert.True(Hidden("btn_shop_previous") && Hidden("btn_shop_next"));
        Click("btn_shop_stages");
        ShowsItem("Ghost Rain", "Three stages in the rain.\\nMind the ghosts!", "0.99", 2);
    }

    [Fact]
    public void WithoutTheServerTheShopSaysItCannotConnect()
    {
        server.Stop();
        OpenShop("portuguese", false);
        string screen = Host.Show();
        Assert.Contains("text=\"IMPOSSÍVEL CONECTAR\"", screen);
        Assert.Contains("text=\"VERIFIQUE SUA CONEXÃO\\nE TENTE NOVAMENTE\"", screen);
        Click("btn_buy");
        Assert.Null(GameObject.Find("window_confirm"));
    }

    [Fact]
    public void InfiniteCoalIsSavedOnlyOncePaid()
    {
        OpenShop();
        Click("btn_shop_items");
        string unpaid = PlayerPrefs.GetString("infinitecoal");
        // The host rejects both messages with ArgumentException, so neither the success message
        // nor the coal flag can be set without going through billing.
        foreach (string send in new[] { "Canvas set_OutputMessage Item bought", "cubeAppData set_InfiniteCoal True" })
            Assert.Throws<ArgumentException>(() => Host.Send(send));
        Click("btn_buy");
        Assert.Equal("CONFIRM\n \"Infinite Coal\" \nPURCHASE FOR 1.99?", ConfirmText);
        Click("window_confirm/prf_button_yes");
        Assert.Null(GameObject.Find("window_confirm"));
        // Billing answers unpaid, so the window closes and the stored flag stays as it was.
        Assert.Equal(unpaid, PlayerPrefs.GetString("infinitecoal"));

        UnityPurchasing.MarkPaidForTest("infinitecoal");
        Click("btn_buy");
        Click("window_confirm/prf_button_yes");
        Assert.Equal("PURCHASE SUCCEEDED", ConfirmText);
        // The purchase stores "true" in lowercase.
        Assert.Equal("true", PlayerPrefs.GetString("infinitecoal"));

        Click("window_confirm/prf_button_ok");
        Assert.Null(GameObject.Find("window_confirm"));
        Click("btn_back");
        Click("btn_settings");
        Click("btn_back");
        // Passing through settings saves the flag again, now as "True".
        Assert.Equal("True", PlayerPrefs.GetString("infinitecoal"));
    }

    [Fact]
    public void ABoughtStageIsSavedAndListedOnTheStageScreen()
    {
        UnityPurchasing.MarkPaidForTest("ghostrain");
        OpenShop();
        string before = PlayerPrefs.GetString("levelContent");
        BuyShownStage();
        Assert.Null(GameObject.Find("window_confirm"));
        // The saved bundle is byte for byte the server's file.
        Assert.Equal(File.ReadAllBytes(Path.Combine(ShopServer.Root, "madbaron/shop/bundles/ghostrain")), File.ReadAllBytes(SavedBundle("ghostrain")));
        // The three stages of the bundle are appended unlocked, all with identity word ghostrain.
        Assert.Equal(before + "|RAIN ON THE RAILS;ghostrain;Stage_GhostRain_1;False;thumb_GhostRain_1;False;False;False"
            + "|MISTY BRIDGE;ghostrain;Stage_GhostRain_2;False;thumb_GhostRain_2;False;False;False"
            + "|PHANTOM STATION;ghostrain;Stage_GhostRain_3;False;thumb_GhostRain_3;False;False;False", PlayerPrefs.GetString("levelContent"));

        Click("btn_back");
        Click("btn_stages");
        // Three presses of next pass the nine built-in stages at three per page and reach the
        // fourth page.
        for (int i = 0; i < 3; i++) Click("btn_next");
        string screen = Host.Show();
        foreach (string level in new[] { "RAIN ON THE RAILS", "MISTY BRIDGE", "PHANTOM STATION" })
            Assert.Contains("text=\"" + level + "\"", screen);
        Assert.Equal(0f, GameObject.Find("btn_stage1/icoLock").GetComponent<RawImage>().color.a);

        Restart("Settings");
        Click("btn_stages");
        for (int i = 0; i < 3; i++) Click("btn_next");
        Assert.Contains("text=\"PHANTOM STATION\"", Host.Show());
        for (int i = 1; i <= 3; i++)
            Assert.Equal("thumb_GhostRain_" + i, GameObject.Find("btn_stage" + i + "/Thumbnail").GetComponent<RawImage>().texture.name);

        Host.Paced = false;
        Click("btn_stage1");
        Run(7f);
        Assert.Equal("Stage_GhostRain_1", AppHolderData.TryGet().SelectedLevelMap);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "TILE_Straight_A" && t.position.x == 0);
        Assert.NotNull(GameObject.Find("STATION_FINISH_A"));
        Host.Execute("down UpArrow");
        Run(1f);
        Assert.Equal(51, GameObject.Find("GameSeed").GetComponent<GamePlayScript>().score);
    }

    [Fact]
    public void PricesAreReadWithADotUnderAnyCulture()
    {
        CultureInfo device = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
        try
        {
            OpenShop();
            // The server sends the price with a dot; it is parsed the same way under pt-BR and
            // then shown with the local comma.
            ShowsItem("Ghost Rain", "Three stages in the rain.\\nMind the ghosts!", "0,99", 2);
        }
        finally { CultureInfo.CurrentCulture = device; }
    }

    /// <summary>The list is read once a run; each description is shown in the language chosen since.</summary>
    [Fact]
    public void DescriptionsFollowTheChosenLanguage()
    {
        OpenShop("spanish");
        ShowsItem("Ghost Rain", "Tres fases bajo la lluvia.\\n¡Cuidado con los fantasmas!", "0.99", 2);
        Click("btn_back");
        Click("btn_settings");
        Click("tgl_portuguese");
        Click("btn_back");
        Click("btn_shop");
        RunUntil(ThumbShown);
        Click("btn_shop_items");
        ShowsItem("Infinite Coal", "O carvão nunca acaba.", "1.99", 5);
        Click("btn_buy");
        // Portuguese words the confirmation in a different order from English.
        Assert.Equal("CONFIRMA COMPRA DE\n \"Infinite Coal\" \nPOR 1.99?", ConfirmText);
    }

    [Fact]
    public void AFailedDownloadLeavesTheLevelListAsItWas()
    {
        UnityPurchasing.MarkPaidForTest("sandstorm");
        OpenShop();
        string before = PlayerPrefs.GetString("levelContent");
        // The list and thumbnail have already loaded, so only the later bundle download fails.
        server.Stop();
        Click("btn_shop_next");
        BuyShownStage();
        Assert.Null(GameObject.Find("window_confirm"));
        Assert.False(File.Exists(SavedBundle("sandstorm")));
        // With the download failed, neither a bundle file nor any new level is saved.
        Assert.Equal(before, PlayerPrefs.GetString("levelContent"));
    }
}
