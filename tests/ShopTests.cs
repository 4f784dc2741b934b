using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The shop as a player meets it: the stand-in shop server on a free loopback port, the game's
/// fixed shop address pointed at it by the proxy, and the billing stand-in answering unpaid unless marked.</summary>
public class ShopTests : EngineTest, IDisposable
{
    readonly TcpListener server = ShopServer.Start(0);

    public ShopTests()
    {
        Host.Paced = true;
        HttpClient.DefaultProxy = new WebProxy("http://" + server.LocalEndpoint);
        foreach (string name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(Purchaser).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Purchaser.kProductIDNonConsumable = "infinitecoal";
        UnityPurchasing.ClearPaidForTest();
    }

    public new void Dispose()
    {
        server.Stop();
        base.Dispose();
    }

    void OpenShop(string language = null, bool served = true)
    {
        Host.Start("Settings");
        if (language != null)
        {
            Host.Click("btn_settings");
            Run(0.05f);
            Host.Click("tgl_" + language);
            Host.Click("btn_back");
            Run(0.05f);
        }
        Host.Click("btn_shop");
        if (served) RunUntil(ThumbShown);
        else Run(0.1f);
    }

    static bool ThumbShown() => GameObject.Find("img_shop_thumb").GetComponent<RawImage>().texture != null;

    /// <summary>Paced frames until the condition holds (downloads must finish within the game's time-outs).</summary>
    void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) Run(0.05f);
    }

    void ShowsItem(string name, string description, string price, int thumbWidth)
    {
        string screen = Host.Show();
        Assert.Contains("text=\"" + name + "\"", screen);
        Assert.Contains("text=\"" + description + "\"", screen);
        Assert.Contains("text=\"" + price + "\"", screen);
        Assert.Equal(thumbWidth, GameObject.Find("img_shop_thumb").GetComponent<RawImage>().texture.width);
    }

    static bool Hidden(string path) => GameObject.Find(path).GetComponent<RectTransform>().anchoredPosition.y > 1000;
    static string ConfirmText => GameObject.Find("window_confirm/txtConfirm").GetComponent<Text>().text;
    static string SavedBundle(string word) => Path.Combine(Application.persistentDataPath, "skin", word);

    void BuyShownStage()
    {
        Host.Click("btn_buy");
        Host.Click("window_confirm/prf_button_yes");
        RunUntil(() => GameObject.Find("window_confirm") == null);
    }

    [Fact]
    public void BrowsingShowsEachCategoryPageByPage()
    {
        Host.Start("Settings");
        Host.Click("btn_shop");
        Assert.Contains("text=\"CONNECTING TO SERVER\"", Host.Show());
        Assert.Contains("text=\"PLEASE WAIT\"", Host.Show());

        RunUntil(ThumbShown);
        ShowsItem("Ghost Rain", "Three stages in the rain.\\nMind the ghosts!", "0.99", 2);
        Assert.True(Hidden("btn_shop_previous"));
        Assert.False(Hidden("btn_shop_next"));

        Host.Click("btn_shop_next");
        ShowsItem("Sand Storm", "Three stages over the dunes.", "1.49", 3);
        Assert.False(Hidden("btn_shop_previous"));
        Assert.True(Hidden("btn_shop_next"));
        Host.Click("btn_shop_previous");
        ShowsItem("Ghost Rain", "Three stages in the rain.\\nMind the ghosts!", "0.99", 2);

        Host.Click("btn_shop_trains");
        ShowsItem("Ghost Train", "A train from the other side.", "0.99", 4);
        Assert.True(Hidden("btn_shop_previous") && Hidden("btn_shop_next"));
        Host.Click("btn_shop_items");
        ShowsItem("Infinite Coal", "The coal never runs out.", "1.99", 5);
        Assert.True(Hidden("btn_shop_previous") && Hidden("btn_shop_next"));
        Host.Click("btn_shop_stages");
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
        Host.Click("btn_buy");
        Assert.Null(GameObject.Find("window_confirm"));
    }

    [Fact]
    public void InfiniteCoalIsSavedOnlyOncePaid()
    {
        OpenShop();
        Host.Click("btn_shop_items");
        Host.Click("btn_buy");
        Assert.Equal("CONFIRM\n \"Infinite Coal\" \nPURCHASE FOR 1.99?", ConfirmText);
        Host.Click("window_confirm/prf_button_yes");
        Run(0.05f);
        Assert.Null(GameObject.Find("window_confirm"));
        Assert.Equal("", PlayerPrefs.GetString("infinitecoal"));

        UnityPurchasing.MarkPaidForTest("infinitecoal");
        Host.Click("btn_buy");
        Host.Click("window_confirm/prf_button_yes");
        Assert.Equal("PURCHASE SUCCEEDED", ConfirmText);
        Assert.Equal("true", PlayerPrefs.GetString("infinitecoal"));
    }

    [Fact]
    public void ABoughtStageIsSavedAndListedOnTheStageScreen()
    {
        UnityPurchasing.MarkPaidForTest("ghostrain");
        OpenShop();
        string before = PlayerPrefs.GetString("levelContent");
        BuyShownStage();
        Assert.Null(GameObject.Find("window_confirm"));
        Assert.Equal(File.ReadAllBytes(Path.Combine(ShopServer.Root, "madbaron/shop/bundles/ghostrain")), File.ReadAllBytes(SavedBundle("ghostrain")));
        Assert.Equal(before + "|RAIN ON THE RAILS;ghostrain;Stage_GhostRain_1;False;thumb_GhostRain_1;False;False;False"
            + "|MISTY BRIDGE;ghostrain;Stage_GhostRain_2;False;thumb_GhostRain_2;False;False;False"
            + "|PHANTOM STATION;ghostrain;Stage_GhostRain_3;False;thumb_GhostRain_3;False;False;False", PlayerPrefs.GetString("levelContent"));

        Host.Click("btn_back");
        Run(0.05f);
        Host.Click("btn_stages");
        Run(0.05f);
        for (int i = 0; i < 3; i++) Host.Click("btn_next");
        string screen = Host.Show();
        foreach (string level in new[] { "RAIN ON THE RAILS", "MISTY BRIDGE", "PHANTOM STATION" })
            Assert.Contains("text=\"" + level + "\"", screen);
        Assert.Equal(0f, GameObject.Find("btn_stage1/icoLock").GetComponent<RawImage>().color.a);
    }

    /// <summary>The list is read once a run; each description is shown in the language chosen since.</summary>
    [Fact]
    public void DescriptionsFollowTheChosenLanguage()
    {
        OpenShop("spanish");
        ShowsItem("Ghost Rain", "Tres fases bajo la lluvia.\\n¡Cuidado con los fantasmas!", "0.99", 2);
        Host.Click("btn_back");
        Run(0.05f);
        Host.Click("btn_settings");
        Run(0.05f);
        Host.Click("tgl_portuguese");
        Host.Click("btn_back");
        Run(0.05f);
        Host.Click("btn_shop");
        RunUntil(ThumbShown);
        Host.Click("btn_shop_items");
        ShowsItem("Infinite Coal", "O carvão nunca acaba.", "1.99", 5);
        Host.Click("btn_buy");
        Assert.Equal("CONFIRMA COMPRA DE\n \"Infinite Coal\" \nPOR 1.99?", ConfirmText);
    }

    [Fact]
    public void TheConfirmWindowHoldsTheShopUntilClosed()
    {
        UnityPurchasing.MarkPaidForTest("infinitecoal");
        OpenShop();
        Host.Click("btn_buy");
        Assert.True(Hidden("window_confirm/prf_button_ok"));
        Host.Click("btn_shop_next");
        Host.Click("btn_shop_items");
        Host.Click("btn_buy");
        Assert.Contains("text=\"Ghost Rain\"", Host.Show());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.name == "txtConfirm");

        Host.Click("window_confirm/prf_button_no");
        Run(0.05f);
        Assert.Null(GameObject.Find("window_confirm"));
        Assert.False(File.Exists(SavedBundle("ghostrain")));
        Host.Click("btn_shop_items");
        ShowsItem("Infinite Coal", "The coal never runs out.", "1.99", 5);

        Host.Click("btn_buy");
        Host.Click("window_confirm/prf_button_yes");
        Assert.True(Hidden("window_confirm/prf_button_yes") && Hidden("window_confirm/prf_button_no"));
        Assert.False(Hidden("window_confirm/prf_button_ok"));
        Host.Click("window_confirm/prf_button_ok");
        Run(0.05f);
        Assert.Null(GameObject.Find("window_confirm"));
    }

    [Fact]
    public void AFailedDownloadLeavesTheLevelListAsItWas()
    {
        UnityPurchasing.MarkPaidForTest("sandstorm");
        OpenShop();
        string before = PlayerPrefs.GetString("levelContent");
        server.Stop();
        Host.Click("btn_shop_next");
        BuyShownStage();
        Assert.Null(GameObject.Find("window_confirm"));
        Assert.False(File.Exists(SavedBundle("sandstorm")));
        Assert.Equal(before, PlayerPrefs.GetString("levelContent"));
    }
}
