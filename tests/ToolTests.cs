using System;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ToolTests : EngineTest
{
    static string Output(Action run)
    {
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { run(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    /// <summary>Resources come from a folder holding only "mask": 8 x 4, inked in columns 2-5 of rows 1-2.</summary>
    void WithMask(Action run)
    {
        var data = new byte[8 * 4 * 4];
        for (int y = 1; y <= 2; y++)
            for (int x = 2; x <= 5; x++) data[(y * 8 + x) * 4 + 3] = 255;
        string root = Resources.Root;
        Resources.Root = Path.Combine(PrefsDir, "Resources");
        Directory.CreateDirectory(Resources.Root);
        using (var png = File.Create(Path.Combine(Resources.Root, "mask.png")))
            new ImageWriter().WritePng(data, 8, 4, ColorComponents.RedGreenBlueAlpha, png);
        try { run(); }
        finally { Resources.Root = root; }
    }

    class Rows : ListView
    {
        public Rows() : base(3, "mask", "mask") { }
        public Rect[] Rects => elementsRects;
    }

    [Fact]
    public void DebugStageLoaderStartsGamePlayOnTheTypedMapAndSkin()
    {
        Host.Start("DebugStage");
        Run(0.1f);
        Assert.Equal(new Vector3(0f, 1f, 60f), GameObject.Find("prf_Star(Clone)").transform.position);

        Host.Execute("type 0 Stage_Ice_2");
        Host.Execute("type 1 ice");
        Run(0.05f);
        Host.Execute("down Return");
        Run(0.1f);
        Assert.Equal("GamePlay", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("BRIDGE_A"));
        Assert.Equal("ice", AppHolderData.TryGet().SelectedMapSkin);
    }

    [Fact]
    public void StageBuilderWritesTilesInXOrderThenOrnaments()
    {
        void Place(string name, float x, float y, float z) => new GameObject(name).transform.position = new Vector3(x, y, z);
        string map = Path.Combine(PrefsDir, "map.txt");
        Engine.LoadScene("StageBuilder");
        // A child and a root with short names, a tile behind the track on the ten the hole snaps to,
        // a filler under the bridge (the same x) and a cloud over the new tile.
        new GameObject("FX").transform.SetParent(GameObject.Find("TILE_Straight_A").transform, false);
        Place("UI", -10f, 0f, 0f);
        Place("TILE_Straight_A", 10f, 0f, -5.5f);
        Place("FILLER", 21f, -7f, 0f);
        Place("ORN_Cloud_A", 10f, 20f, 0f);
        Host.Execute("type 0 " + map);
        Host.Execute("press Create");
        Run(0.05f);
        Assert.Equal(new[]
        {
            "TILE_Straight_A;0;0;0", "TILE_Hole_A;10;0;0", "TILE_Straight_A;10;-10;0", "TILE_Bridge_A;20;0;0",
            "FILLER;20;0;-10", "STATION_FINISH;30;0;10",
            "", "", "", "ORN_Tree_A;TILE_Straight_A;COLL_0", "ORN_Cloud_A;TILE_Hole_A;COLL_1"
        }, File.ReadAllLines(map));
    }

    [Fact]
    public void ObjectCatcherLogsTheTypedNameOncePerPress()
    {
        Host.Start("DebugStage");
        string log = Output(() =>
        {
            Host.Execute("type 3 cubeAppData");
            Host.Execute("press Catch Code");
            Run(0.1f);
        });
        Assert.Single(log.Split('\n'), l => l.TrimEnd() == "cubeAppData  Apertou o botão");
    }

    [Fact]
    public void IndicatorTextIsDrawnAsWideAsItsTrimmedGlyphs()
    {
        Host.Start("DebugStage");
        Run(0.05f);
        var (rect, texture) = Assert.Single(GUI.Drawn);
        Assert.Equal(new Rect(0f, 360f, 100f, 20f), rect);
        // ":" 1, five "1" 2 each, ";" 2; the height is glyph "0"'s.
        Assert.Equal(13, texture.width);
        Assert.Equal(4, texture.height);
    }

    [Fact]
    public void CombinePutsTheSecondTextureRightOfTheFirst()
    {
        var left = new Texture2D(2, 3);
        var right = new Texture2D(1, 3);
        for (int y = 0; y < 3; y++) right.SetPixel(0, y, Color.black);
        Texture2D both = GUIComponent.Combine(left, right);
        Assert.Equal(3, both.width);
        Assert.All(Enumerable.Range(0, 3), y => Assert.Equal(Color.black, both.GetPixel(2, y)));
        Assert.Equal(left.GetPixel(1, 0), both.GetPixel(1, 0));
    }

    [Fact]
    public void ListViewRollsItsRows() => WithMask(() =>
    {
        var rows = new Rows();
        rows.Roll(30);
        // Three rows, each a third of the area plus 2, from its top, moved down 30.
        Assert.Equal(new[] { 390f, 452f, 514f }, rows.Rects.Select(r => r.y));
        Assert.All(rows.Rects, r => Assert.Equal(62f, r.height));
    });

    [Fact]
    public void GlyphsAreTrimmedToTheirInkAndASpaceIsTwentyWide()
    {
        Texture2D one = new GUIWritter("Indicator").Write("1");
        Assert.Equal(2, one.width);
        Assert.True(one.GetPixel(0, 2).a > 0.5f && one.GetPixel(1, 0).a > 0.5f);
        Assert.Equal(0f, one.GetPixel(0, 0).a);

        Texture2D spaced = new GUIWritter("Indicator").Write("1 0");
        Assert.Equal(2 + 20 + 3, spaced.width);
        Assert.All(Enumerable.Range(2, 20), x => Assert.Equal(0f, spaced.GetPixel(x, 1).a));

        // A letter is looked up in uppercase; one the font lacks takes no room.
        Assert.Equal(2 + 3, new GUIWritter("Indicator").Write("1a0").width);
    }

    [Fact]
    public void GetRectScalesTheMaskInkToTheScreen() => WithMask(() =>
    {
        // A mask pixel is 1280 / 8 x 720 / 4 on screen. The rect runs from the first inked column
        // to the last (3 pixels) and from the lowest inked row to the top one (1), at 2 rows from
        // the top.
        Assert.Equal(new Rect(320f, 360f, 480f, 180f), new GUIComponent("mask", "mask").rect);
    });
}
