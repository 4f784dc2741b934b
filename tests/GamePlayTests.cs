/*
 * Plays the game end to end through the Host: each test opens GamePlay with Stage or Go, which
 * first save the chosen map and skin in AppHolderData, then advances game time with Run or
 * RunUntil, presses keys and buttons with Host.Execute, and checks the active scene, the
 * GamePlayScript on GameSeed, the Player-tagged car and the lines Host.Show prints. Hud turns
 * those lines into digit strings, so score, clock and coal are compared as text. States that would
 * take long to reach are forced by writing fields, public ones directly and private ones through
 * SetField.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GamePlayTests : EngineTest
{
    /// <summary>
    /// Listed in the order Hud joins them, so score_0 is the leftmost digit: a score of 51 reads
    /// 000051.
    /// </summary>
    static readonly string[] ScoreDigits = { "score_0", "score_1", "score_2", "score_3", "score_4", "score_5" };
    /// <summary>
    /// Also leftmost first, from time_5 down to time_0; a digit with no image listed reads '-', as
    /// the first one does in -0010 below.
    /// </summary>
    static readonly string[] Clock = { "time_5", "time_4", "time_3", "time_2", "time_1", "time_0" };

    /// <summary>
    /// Looked up again on every access, so after a scene reload it yields the new script, which
    /// lets tests compare instances with NotSame.
    /// </summary>
    GamePlayScript Seed => GameObject.Find("GameSeed").GetComponent<GamePlayScript>();
    Transform Car => GameObject.FindGameObjectWithTag("Player").transform;
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Opens a stage as choosing it in the menu does: map and skin saved as selected, the app
    /// data kept across the load.</summary>
    void Stage(string map = "Stage_Country_1", string skin = "country")
    {
        AppHolderData data = AppHolderData.TryGet();
        data.SelectedLevelMap = map;
        data.SelectedMapSkin = skin;
        data.SavePlayerPrefs();
        // Keeps the data object through the GamePlay load, so a test holding it sees what later
        // stages write, such as actualLevelIndex after the next stage loads.
        UnityEngine.Object.DontDestroyOnLoad(data);
        Host.Start("GamePlay");
    }

    /// <summary>Opens the stage and waits out the countdown (3 s before it, then 3, 2, 1).</summary>
    void Go(string map = "Stage_Country_1", string skin = "country")
    {
        Stage(map, skin);
        // 6.1 s is the 3 s wait plus three 1 s countdown steps, with 0.1 s to spare.
        Run(6.1f);
        Assert.True(Seed.CanPlay);
    }

    void RunUntil(Func<bool> done, float seconds = 10f)
    {
        // Steps in 1/60 s frames, at most seconds × 60 of them (600 for the default 10 s), and
        // checks done once more afterwards so a timeout fails the test instead of passing
        // silently.
        for (int i = 0; i < seconds * 60 && !done(); i++) Run(1 / 60f);
        Assert.True(done());
    }

    /// <summary>The images the host's `show` lists under these names: N for dig_N, '-' where none shows.</summary>
    string Hud(params string[] names)
    {
        // Each line is split on spaces; only lines whose second word starts with image= count,
        // keyed by the first word, with the six characters of image= and any dig_ removed, so
        // coal_0 image=dig_6 gives 6. A name listed twice makes ToDictionary throw.
        var images = Host.Show().Split('\n').Select(l => l.Trim().Split(' ')).Where(p => p.Length > 1 && p[1].StartsWith("image="))
            .ToDictionary(p => p[0], p => p[1].Substring(6).Replace("dig_", ""));
        return string.Concat(names.Select(n => images.TryGetValue(n, out string t) ? t : "-"));
    }

    /// <summary>Background, title and train icon, the icon right of where its mask starts it.</summary>
    static void AssertLoadingOverlay()
    {
        Assert.Equal(new[] { "MB_General_BG", "TTL_loading", "icon_load" }, GUI.Drawn.Select(d => d.texture.name));
        Assert.True(GUI.Drawn[2].rect.x > new GUIComponent("Images/icon_load", "Images/Menus/rect_TrainIcon").rect.x);
    }

    /// <summary>
    /// Looks only at non-public instance fields declared on the object's own runtime type; a
    /// private field of a base class is not found, GetField returns null and SetValue throws.
    /// </summary>
    static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    [Fact]
    public void CountdownThenTheUpArrowDrivesTheTrainWhileTheClockRunsAndCoalBurns()
    {
        Host.Start("Settings");
        Host.Click("btn_stages");
        Run(0.1f);
        Host.Execute("click btn_stage1");
        // The overlay is checked straight after the click with no Run in between, and the scene
        // must then turn to GamePlay within one second.
        AssertLoadingOverlay();
        RunUntil(() => Scene == "GamePlay", 1);
        // 3.05 s is just past the 3 s wait, when the countdown shows 3 and restart still sits off
        // screen at (10000, 10000).
        Run(3.05f);
        Assert.Contains("rawCountdown image=ctdown_3 alpha=1 at (0, 0)", Host.Show());
        Assert.Contains("restart image=btn_restart alpha=1 at (10000, 10000)", Host.Show());
        Run(1);
        Assert.Contains("rawCountdown image=ctdown_2", Host.Show());
        Run(1);
        Assert.Contains("rawCountdown image=ctdown_1", Host.Show());
        Run(1);
        // After 1 the countdown image stays but is moved to (0, 3000), out of view, while restart
        // and horn come on screen.
        Assert.Contains("rawCountdown image=ctdown_1 alpha=1 at (0, 3000)", Host.Show());
        Assert.Contains("restart image=btn_restart alpha=1 at (520, 240)", Host.Show());
        Assert.Contains("Horn image=btn_horn alpha=1 at (400, -280)", Host.Show());

        // Enabled before driving so that Wagon2 follows the car, about 14 units behind it at the
        // same rail height.
        Seed.wagonEnabled = true;
        Host.Execute("down UpArrow");
        Run(1);
        Assert.InRange(Car.position.x, 35f, 45f);
        Assert.InRange(Car.position.y, 1.2f, 1.4f);
        // One second into play the clock's first five digits read -0010, time_5 showing no image.
        Assert.Equal("-0010", Hud(Clock).Substring(0, 5));
        // Coal must read 96 after this second of driving; the HUD shows it as three digits, coal_2
        // first.
        Assert.InRange(Seed.coal, 95.9f, 96.1f);
        Assert.Equal("096", Hud("coal_2", "coal_1", "coal_0"));
        Transform wagon = GameObject.Find("Wagon2").transform;
        Assert.InRange(wagon.position.x, Car.position.x - 14.1f, Car.position.x - 13.9f);
        Assert.InRange(wagon.position.y, 1.2f, 1.4f);
        // Only the wagon's up axis is compared, within 0.05, so any turn about that axis would
        // still pass.
        Assert.True(Vector3.Distance(Quaternion.Euler(-90, 90, -90) * Vector3.up, wagon.rotation * Vector3.up) < 0.05f);
    }

    [Fact]
    public void ItemsScoreAndTheCowCostsAHundredOrWakesToTheHorn()
    {
        Go();
        Host.Execute("down UpArrow");
        // The pickups are checked by score steps: 1 after the first item, 51 with one star
        // counted, 61 with one mailbag counted, and then coal must refill from below 98 to above
        // 99.8.
        RunUntil(() => Seed.score == 1);
        Assert.Equal("000001", Hud(ScoreDigits));
        RunUntil(() => Seed.score == 51);
        Assert.Equal("000051", Hud(ScoreDigits));
        Assert.Equal("1", Hud("star_count_0"));
        RunUntil(() => Seed.score == 61);
        Assert.Equal("01", Hud("mailbag_count_0", "mailbag_count_1"));
        Assert.True(Seed.coal < 98);
        RunUntil(() => Seed.coal > 99.8f);

        // Sorted by x, so cows[0] is the first cow the train reaches and cows[1] the next.
        CowBehaviour[] cows = UnityEngine.Object.FindObjectsOfType<CowBehaviour>().OrderBy(c => c.transform.position.x).ToArray();
        float cowY = cows[0].transform.position.y;
        // 61 falling to -39 is the 100 the cow costs; that cow then loses its collider, must rise
        // more than one unit within half a second and is drawn with a transparent shader.
        RunUntil(() => Seed.score == -39);
        Assert.False(cows[0].ColliderOn);
        Run(0.5f);
        Assert.True(cows[0].transform.position.y > cowY + 1);
        Assert.All(cows[0].GetComponentsInChildren<MeshRenderer>(), r => Assert.True(r.enabled));
        Assert.Equal("Transparent/Diffuse", cows[0].GetComponentInChildren<SkinnedMeshRenderer>().material.shader.name);

        // The horn is a 0.1 s press of Space; the second cow's Action must leave 1 after it.
        Assert.Equal(1, cows[1].Action);
        Host.Execute("down Space");
        Run(0.1f);
        Host.Execute("up Space");
        Assert.NotEqual(1, cows[1].Action);
    }

    [Fact]
    public void TheDownArrowNearTheGroundJumpsAndSpendsCoal()
    {
        Go();
        Host.Execute("down DownArrow");
        Run(0.5f);
        Host.Execute("up DownArrow");
        // Half a second of the down arrow must lift the car above y 2.5, against about 1.3 on the
        // rails, and two seconds later coal must lie between 90 and 95.
        Assert.True(Car.position.y > 2.5f);
        Run(2);
        Assert.InRange(Seed.coal, 90f, 95f);
    }

    [Fact]
    public void TheStationCompletesTheLevelSavesTheStarsAndLoadsTheNextStage()
    {
        Go();
        Host.Execute("down UpArrow");
        RunUntil(() => Seed.endOfLevel);
        Assert.Contains("endoflevel image=level_complete_ENG", Host.Show());
        AppHolderData data = AppHolderData.TryGet();
        LevelContent first = data.levelContent[0];
        // The stars are set in memory, and a fresh PlayerPrefsManager reading the saved prefs must
        // see the second level unlocked and star2 of the first stored.
        Assert.True(first.star1 && first.star2 && first.star3);
        var saved = new PlayerPrefsManager();
        saved.LoadPlayerPrefs();
        Assert.False(saved.levelContent[1].locked);
        Assert.True(saved.levelContent[0].star2);

        GamePlayScript finished = Seed;
        // 10.2 s after the station the next stage must be running in a new GamePlay scene with a
        // new script.
        Run(10.2f);
        Assert.Equal("GamePlay", Scene);
        Assert.NotSame(finished, Seed);
        Assert.Equal(1, data.actualLevelIndex);
        Assert.Equal("Stage_Country_2", data.SelectedLevelMap);
        // x = 300 is the last of Stage_Country_2's thirty straight tiles at 10, 20 … 300, as the
        // tile test below shows, so the new map has been built.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "TILE_Straight_A" && t.position.x == 300);

        // The last stage earns its first star too, and the game goes back to the menu.
        data.actualLevelIndex = data.levelContent.Count - 1;
        // The index is set before Go, so the desert stage just opened counts as the last level.
        Go("Stage_Desert_3", "desert");
        Host.Execute("down UpArrow");
        RunUntil(() => Seed.endOfLevel);
        Assert.True(data.levelContent[data.actualLevelIndex].star1);
        Run(10.2f);
        Assert.Equal("Settings", Scene);
    }

    [Fact]
    public void StandingStillOrFallingIntoAHoleLosesAndTheMenuReturns()
    {
        Go();
        // maxPointTime is a DateTime 14.2 s in the past, so the danger countdown shows at once;
        // being wall-clock time from DateTime.Now, it is why the next second runs with Host.Paced
        // set.
        SetField(Seed, "maxPointTime", DateTime.Now.AddSeconds(-14.2));
        Run(0.05f);
        Assert.Contains("dangerCountdown image=danger_00 alpha=1", Host.Show());
        Host.Paced = true;
        Run(1);
        Host.Paced = false;
        Assert.True(Seed.lost);
        Assert.Contains("gameOver image=gameOver", Host.Show());
        // The game over screen must stay for more than 10 s but less than 13 s before the menu
        // loads.
        Run(10);
        Assert.Equal("GamePlay", Scene);
        Run(3);
        Assert.Equal("Settings", Scene);

        // A 0.1 s tap of the up arrow must carry the train into the hole near x 50, where it falls
        // below y -5 and loses.
        Go("Stage_Country_3");
        Host.Execute("down UpArrow");
        Run(0.1f);
        Host.Execute("up UpArrow");
        RunUntil(() => Seed.lost, 20);
        Assert.InRange(Car.position.x, 46f, 54f);
        Assert.True(Car.position.y < -5);
        Assert.Contains("gameOver image=gameOver", Host.Show());
    }

    [Fact]
    public void RestartReloadsTheStageAndMenuGoesBack()
    {
        Go();
        GamePlayScript first = Seed;
        // The overlay is checked at once, and 0.1 s later the reloaded stage must be a new script
        // still in its countdown, with CanPlay false.
        Host.Execute("click restart");
        AssertLoadingOverlay();
        Run(0.1f);
        Assert.Equal("GamePlay", Scene);
        Assert.NotSame(first, Seed);
        Assert.False(Seed.CanPlay);
        Host.Execute("click menu");
        AssertLoadingOverlay();
        Run(0.1f);
        Assert.Equal("Settings", Scene);
    }

    [Fact]
    public void PassingAPiecesFinishTriggerDropsTheOldestPieceAndBuildsTheNext()
    {
        Go("Stage_Country_2");
        float[] Tiles() => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "TILE_Straight_A").Select(t => t.position.x).OrderBy(x => x).ToArray();
        // Before driving the straight tiles sit at x 10, 20 … 300; at the first frame the lowest
        // has gone they must sit at 110 … 330, with the car near 200.
        Assert.Equal(Enumerable.Range(1, 30).Select(i => i * 10f), Tiles());
        Assert.NotNull(GameObject.Find("finTrg_TILE_Straight_A"));
        Host.Execute("down UpArrow");
        RunUntil(() => Tiles()[0] > 10);
        Assert.Equal(Enumerable.Range(11, 23).Select(i => i * 10f), Tiles());
        Assert.InRange(Car.position.x, 190f, 210f);
    }

    [Fact]
    public void JumpToPutsTheTrainAtXAndBuildsThereOrSetsTheJumpVector()
    {
        Go("Stage_Country_2");
        // jumpTo 120 must at once place the car at x 120 just under y 200 and have STATION_A
        // built; eight seconds later the car has settled on the rails at the same x.
        Host.Execute("send GameSeed jumpTo 120");
        Assert.Equal(120f, Car.position.x);
        Assert.InRange(Car.position.y, 199.9f, 200f);
        Assert.NotNull(GameObject.Find("STATION_A"));
        Run(8);
        Assert.InRange(Car.position.x, 119.9f, 120.1f);
        Assert.InRange(Car.position.y, 1.2f, 1.4f);

        // A quoted argument starting with J sets jumpVector instead of moving the car.
        Host.Execute("send GameSeed jumpTo \"J 5 20\"");
        Assert.Equal(new Vector3(0, 5, 1), Car.GetComponent<CarKeeper>().jumpVector);
    }

    [Fact]
    public void InfiniteCoalStaysAt99()
    {
        // Set before the stage opens; the key is the string EngineTest sets as
        // Purchaser.kProductIDNonConsumable, and coal must then stay exactly 99 through driving
        // and a jump.
        PlayerPrefs.SetString("infinitecoal", "true");
        Go();
        Host.Execute("down UpArrow");
        Run(1);
        Host.Execute("down DownArrow");
        Run(1);
        Assert.Equal(99f, Seed.coal);
        Assert.Equal("099", Hud("coal_2", "coal_1", "coal_0"));
    }

    [Fact]
    public void CoalBurnsSlowMediumOrFastAndRefillsUpTo100()
    {
        Go();
        GamePlayScript seed = Seed;
        // Coal falls by 2 in the idle second, by 4 in the second after accel(true) and by 5 after
        // spendCoal(3): 50, 48, 44, 39.
        seed.coal = 50;
        Run(1);
        Assert.InRange(seed.coal, 47.9f, 48.1f);
        seed.accel(true);
        Run(1);
        Assert.InRange(seed.coal, 43.9f, 44.1f);
        seed.spendCoal(3);
        Run(1);
        Assert.InRange(seed.coal, 38.9f, 39.1f);
        // addCoal(100) from 39 must stop at 100, and 0.01 must burn down to exactly 0, not below.
        seed.addCoal(100);
        Assert.Equal(100f, seed.coal);
        seed.coal = 0.01f;
        Run(0.5f);
        Assert.Equal(0f, seed.coal);
    }

    [Fact]
    public void ClockAndScoreDigitsWrapOrStopAt99Minutes()
    {
        Go();
        GamePlayScript seed = Seed;
        // Only the last six score digits show, so 1234567 reads 234567.
        seed.score = 1234567;
        // t0 is moved 261.2 s back in game time, after which the clock's first four digits must
        // read -210.
        SetField(seed, "t0", Time.time - 2 * 130.6f);
        Run(1 / 60f);
        Assert.Equal("234567", Hud(ScoreDigits));
        Assert.Equal("-210", Hud(Clock).Substring(0, 4));
        // A negative score shows as 000000, and a t0 of -13000, far more than 99 minutes back,
        // must stop the clock at 995999 rather than wrap.
        seed.score = -5;
        SetField(seed, "t0", -13000f);
        Run(1 / 60f);
        Assert.Equal("000000", Hud(ScoreDigits));
        Assert.Equal("995999", Hud(Clock));
    }

    [Fact]
    public void TheBalloonHalvesTheScoreAndTheStonePointDropsAStoneThatPushesTheTrain()
    {
        // As in the StageLoader test below, a culture with a decimal comma checks that the stage's
        // decimal numbers are still read with a decimal point.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("fr-FR");
        Go("Stage_Desert_1", "desert");
        Host.Execute("down UpArrow");
        RunUntil(() => Seed.score == 51);
        GameObject stone = GameObject.Find("prf_Rolling_Stone_A_1");
        Assert.Equal("Stone", stone.tag);
        // The balloon takes the score from 51 to 26; by then the stone must have come to rest at
        // about (230, 2.5, 0).
        RunUntil(() => Seed.score == 26);
        Assert.True(Vector3.Distance(new Vector3(230, 2.5f, 0), stone.transform.position) < 0.1f);

        Rigidbody train = Car.GetComponent<Rigidbody>();
        // The stone's push shows as velocity.z near 100 and an upward velocity above 5, meeting
        // the train between x 220 and 232.
        RunUntil(() => train.velocity.z > 0);
        Assert.InRange(Car.position.x, 220f, 232f);
        Assert.InRange(train.velocity.z, 99f, 101f);
        Assert.True(train.velocity.y > 5);

        GameObject point = GameObject.Find("OBST_RollingPoint_A_1");
        // Putting the stone on its own rolling point must remove it within 0.05 s.
        stone.transform.position = point.transform.position;
        Run(0.05f);
        Assert.Null(GameObject.Find("prf_Rolling_Stone_A_1"));

        // Stone 10 is no stone of point 1.
        Seed.StgLdr.ListRollingStones[0] = "OBST_DYNA_RollingStone_A_10;40;32.5;5";
        point.transform.position = Car.position;
        Run(0.05f);
        Assert.Null(GameObject.Find("prf_Rolling_Stone_A_1"));
    }

    [Fact]
    public void StageLoaderSortsTheLinesCountsStarsAndCleansPrefabNames()
    {
        // Opens a stage first so a scene exists, then loads the skin and item bundles the map
        // lines below use.
        Stage();
        Run(0.1f);
        var abm = new AssetBundleManager();
        foreach (string bundle in new[] { "skin/country", "items/coin_a", "items/star_a", "items/mailbag", "items/charcoal" })
        {
            abm.Load(bundle);
            abm.LoadAllFromBundle();
        }
        string map = Path.Combine(PrefsDir, "map.txt");
        // The lines are not in x order, and none of the header, the bare x or OBST_Stone_A shows
        // among the roots at x 1000 and above checked below.
        File.WriteAllLines(map, new[] { "header", "TILE_Straight_A;1010;0;5", "ORN_Cloud_A_nm;1010;20;5", "TILE_Hole_A;1020;0;5",
            "OBST_Cow_A;1020;0;5", "OBST_Stone_A;1025;0;5", "OBST_DYNA_RollingStone_A_4;1030;30;5", "BRIDGE_X;1030;0;5", "x",
            "STATION_B;1040;0;5", "COIN_A;1011.5;1;5", "ITEM_Star_A;1012;1;5", "ITEM_Star_A;1013;1;5", "ITEM_mailbag_A;1014;1;5",
            "ITEM_CharcoalPile_A;1015;1;5", "TILE_Straight_A;1050;0;5", "ORN_Tree_A_nm;1050;0;5" });
        var loader = new StageLoader(10, "country", abm);
        // The map's decimal point reads the same where the device writes a decimal comma.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("fr-FR");
        loader.LoadExternal(map);
        loader.CreateFinishTrigger = true;
        loader.Construct(s => { });
        loader.CreateItems();

        // The two ITEM_Star_A lines give TotalStars 2, and only the OBST_DYNA line goes to
        // ListRollingStones.
        Assert.Equal(2, loader.TotalStars);
        Assert.Equal(new[] { "OBST_DYNA_RollingStone_A_4;1030;30;5" }, loader.ListRollingStones);
        Assert.Equal(5f, loader.TimeByTile);
        // Roots at x 1000 or more, ordered by x and then by name so pieces sharing an x, such as
        // OBST_Cow_A and TILE_Hole_A at 1020, come in a fixed order; each is listed with its first
        // child whose name starts with MESH, or nothing.
        var built = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.position.x >= 1000)
            .OrderBy(t => t.position.x).ThenBy(t => t.name).Select(t => t.name + ":" + t.Cast<Transform>().FirstOrDefault(c => c.name.StartsWith("MESH"))?.name);
        Assert.Equal(new[] { "ORN_Cloud_A_nm:", "TILE_Straight_A:MESH_rails_t2", "prf_Coin_A(Clone):", "prf_Star(Clone):", "prf_Star(Clone):",
            "prf_MailBag(Clone):", "prf_CharcoalPile(Clone):", "OBST_Cow_A:", "TILE_Hole_A:MESH_rails_hl", "BRIDGE_X:MESH_bridge", "STATION_B:MESH_station_roof",
            "ORN_Tree_A_nm:", "TILE_Straight_A:MESH_rails_t2" }, built);
        // The slash path finds endStg_STATION_B as a child of the STATION_B root.
        Assert.NotNull(GameObject.Find("STATION_B/endStg_STATION_B"));
    }

    [Fact]
    public void TilesGetAGroundBoxAndTriggerPerSegmentAndTheHoleABottom()
    {
        Stage("Stage_Country_3");
        Run(0.1f);
        Transform hole = GameObject.Find("TILE_Hole_A").transform;
        // Five segments each have one trigger and one solid box; the middle trigger is tagged
        // HoleBottom and its box is sunk to y -10 at x 49.96.
        var triggers = hole.GetComponentsInChildren<BoxCollider>().Where(c => c.isTrigger).ToArray();
        var grounds = hole.GetComponentsInChildren<BoxCollider>().Where(c => !c.isTrigger).ToArray();
        Assert.Equal(new[] { "trigger_TILE_Hole_A1", "trigger_TILE_Hole_A2", "trigger_TILE_Hole_A3", "trigger_TILE_Hole_A4", "trigger_TILE_Hole_A5" }, triggers.Select(t => t.name));
        Assert.Equal(new[] { "Ground", "Ground", "HoleBottom", "Ground", "Ground" }, triggers.Select(t => t.tag));
        Assert.Equal(5, grounds.Length);
        Assert.All(hole.GetComponentsInChildren<Renderer>().Where(r => r.name.StartsWith("collider_") || r.name.StartsWith("trigger_")), r => Assert.False(r.enabled));
        Assert.True(Vector3.Distance(new Vector3(49.96f, -10, 5), grounds[2].transform.position) < 0.01f);

        // Cast down from y 5: at x 50 the ray hits 14.71 below, about y -9.71 on the hole bottom,
        // and at x 12 it hits 4.71 below, about y 0.29 on a rail segment.
        Assert.True(Physics.Raycast(new Ray(new Vector3(50, 5, 5), Vector3.down), out RaycastHit bottom, 50));
        Assert.InRange(bottom.distance, 14.70f, 14.72f);
        Assert.True(Physics.Raycast(new Ray(new Vector3(12, 5, 5), Vector3.down), out RaycastHit rail, 50));
        Assert.InRange(rail.distance, 4.70f, 4.72f);

        // Children in any order: a point or the mesh last, and a name shorter than four characters.
        foreach (int last in new[] { 1, 2 })
        {
            GameObject tile = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("3DModels/Tiles/Straight"));
            tile.transform.GetChild(3).name = "x";
            tile.transform.GetChild(last).SetAsLastSibling();
            // Made with new, outside any GameObject, the behaviour must still give exactly one
            // trigger and a Size of 1 for each child order.
            var ground = new GroundTileBehaviour();
            ground.CreateColliders(tile);
            Assert.Single(tile.GetComponentsInChildren<BoxCollider>(), c => c.isTrigger);
            Assert.Equal(1f, ground.Size);
        }
    }
}
