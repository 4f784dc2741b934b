// The host's "GamePlay" scene and the gameplay prefabs: track tiles, ornaments, items, the cow, the
// rolling stone and the floating points.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Register fills the engine's prefab table with objects built in code and hands Build to the
/// engine for the "GamePlay" scene. Tile, Mesh, Item, Ui, Counter and Effect are the shared
/// builders. Each object that Mesh makes gets an empty Mesh with fixed bounds and one fresh
/// Standard material per name.
/// </summary>
public static class GamePlayScene
{
    /// <summary>
    /// Ui puts this prefix before a texture name to load it from Resources, so "dig_0" loads
    /// "Images/GamePlayGui/dig_0".
    /// </summary>
    const string Gui = "Images/GamePlayGui/";

    /// <summary>Scripts go on a prefab after it is registered, so they wake only in its copies.</summary>
    public static void Register()
    {
        // Build is passed as a delegate, not run here, so the scene's objects are made only when
        // the engine builds that scene.
        Engine.RegisterScene("GamePlay", Build);
        const string tiles = "3DModels/Tiles/";
        // Each pair after the materials is one COLL point. Straight gets two, at x -5 and 5 with y
        // 0. Its mesh child is named MESH_rails_t2, after the last material.
        Engine.RegisterPrefab(tiles + "Straight", Tile(new[] { "rails_t1", "rails_t2" }, -5, 0, 5, 0));
        // Six points: level at x -5 and -4, down to y -10 at x -3 and 3, and level again at 4 and
        // 5. The track therefore dips between -4 and 4.
        Engine.RegisterPrefab(tiles + "Hole", Tile(new[] { "rails_t1", "rails_hl" }, -5, 0, -4, 0, -3, -10, 3, -10, 4, 0, 5, 0));
        Engine.RegisterPrefab(tiles + "STATION_FINISH", Tile(new[] { "rails_t1", "station_roof" }, -5, 0, 5, 0));
        Engine.RegisterPrefab(tiles + "BRIDGE_A", Tile(new[] { "rails_t1", "bridge" }, -5, 0, 5, 0));
        // No points are given, so the filler has no COLL children, only MESH_general_bg and BASE.
        Engine.RegisterPrefab(tiles + "FILLER", Tile(new[] { "general_bg" }));
        foreach (string ornament in new[] { "ORN_Cloud_A", "ORN_Tree_A" })
            Engine.RegisterPrefab("3DModels/SharedOrnaments/" + ornament, Mesh(ornament, null));

        // Item returns the object it registered, so CoinScript lands on the registered prefab
        // itself.
        Item("items/coin_a/prf_Coin_A", "Coin").AddComponent<CoinScript>();
        Item("items/star_a/prf_Star", "Star");
        Item("items/mailbag/prf_MailBag", "MailBag");
        Item("items/charcoal/prf_CharcoalPile", "CharcoalPile");
        Item("skin/desert/prf_Balloon", "Balloon");
        // The stone falls onto the track ahead; Initialize puts it at z = 0, so its box is long enough
        // in z to reach the train's lane.
        GameObject stone = Item("Prefabs/Obstacles/prf_RollingStone_A", "Stone");
        stone.GetComponent<BoxCollider>().size = new Vector3(3, 3, 12);
        stone.AddComponent<Rigidbody>();
        stone.AddComponent<RollingStoneBehaviour>();
        // The point's box is 1 wide in x but 10 in y and z, larger than the 1.5 cube that Item
        // gives.
        Item("obstacles/prf_RollingPoint_A", "RollingStonePoint").GetComponent<BoxCollider>().size = new Vector3(1, 10, 10);
        foreach (string points in new[] { "p1", "p10", "p50", "m100" })
        {
            // The point prefabs have no mesh or collider, only the pontFloat component set below.
            var go = new GameObject(points);
            Engine.RegisterPrefab("Prefabs/" + points, go);
            pontFloat floating = go.AddComponent<pontFloat>();
            floating.lifeSpan = 1f;
            floating.speedUp = 3f;
            floating.speedAlpha = 1f;
        }

        // The cow lies asleep; the horn makes it look, take fright and walk off. Hit, it rises as
        // an angel: the wings and halo show.
        var cow = new GameObject("prf_Cow") { tag = "Cow" };
        var skin = new GameObject("CowMesh");
        skin.transform.SetParent(cow.transform, false);
        // The skin gets a SkinnedMeshRenderer with a "cow" material but no mesh.
        skin.AddComponent<SkinnedMeshRenderer>().sharedMaterial = Material("cow");
        var angel = new GameObject("CowAngel");
        angel.transform.SetParent(cow.transform, false);
        // The wings and halo are Mesh objects under CowAngel, each with a material named after it.
        foreach (string part in new[] { "CowWingR", "CowWingL", "CowHalo" }) Mesh(part, angel.transform);
        var body = new GameObject("CowCollider") { tag = "Cow" };
        body.transform.SetParent(cow.transform, false);
        BoxCollider box = body.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(3, 3, 3);
        // The prefab is registered here, before the Animation and CowBehaviour below are added to
        // the same object.
        Engine.RegisterPrefab("obstacles/prf_Cow", cow);
        Animation anim = cow.AddComponent<Animation>();
        foreach (string clip in new[] { "CowSleep", "CowLookSide", "CowFear", "CowAvoid", "CowAngel", "CowFinish" })
            anim.AddClip(new AnimationClip { length = 0.5f }, clip);
        cow.AddComponent<CowBehaviour>().avoidDist = 25f;
    }

    /// <summary>A track tile. StageLoader turns each tile by (-90, 180, 0), so the COLL points are placed by
    /// where they land after that turn, given as pairs of x, y offsets from the tile's position.</summary>
    static GameObject Tile(string[] materials, params float[] points)
    {
        var tile = new GameObject("tile");
        // This is the inverse of the (-90, 180, 0) turn. A point stored as unturn * v comes out as
        // v once that turn is applied again, so the pair (-3, -10) ends up 3 along x and 10 down.
        Quaternion unturn = Quaternion.Inverse(Quaternion.Euler(-90, 180, 0));
        // Integer halving drops a trailing unpaired value.
        for (int i = 0; i < points.Length / 2; i++)
        {
            var point = new GameObject("COLL" + i);
            point.transform.SetParent(tile.transform, false);
            point.transform.localPosition = unturn * new Vector3(points[2 * i], points[2 * i + 1], 0);
        }
        // The visible mesh is named after the last material and carries all of them in order. BASE
        // gets a single material of its own name.
        Mesh("MESH_" + materials[materials.Length - 1], tile.transform, materials);
        Mesh("BASE", tile.transform);
        return tile;
    }

    /// <summary>An object with a mesh and a renderer whose materials have the given names (or its own).</summary>
    static GameObject Mesh(string name, Transform parent, params string[] materials)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // The mesh has no vertices, only bounds of 10 by 10 by 1 centred on the object.
        go.AddComponent<MeshFilter>().mesh = new Mesh { name = name, bounds = new Bounds(Vector3.zero, new Vector3(10, 10, 1)) };
        // With no names given, the renderer gets one material named after the object itself.
        go.AddComponent<MeshRenderer>().sharedMaterials = (materials.Length > 0 ? materials : new[] { name }).Select(Material).ToArray();
        return go;
    }

    /// <summary>
    /// Each call makes a new material, so no two renderers share one.
    /// </summary>
    static Material Material(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>A prefab with a trigger box that the train picks up (or meets).</summary>
    static GameObject Item(string path, string tag)
    {
        // The object is named after the last path part, so "items/coin_a/prf_Coin_A" gives
        // prf_Coin_A. A path with no slash gives the whole path, since LastIndexOf returns -1.
        GameObject go = Mesh(path.Substring(path.LastIndexOf('/') + 1), null);
        go.tag = tag;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // The box is a 1.5 cube by default. The stone and the rolling point resize it after
        // registration through the returned object.
        box.size = new Vector3(1.5f, 1.5f, 1.5f);
        Engine.RegisterPrefab(path, go);
        return go;
    }

    static T Ui<T>(string name, Transform parent, float x, float y, string texture = null) where T : Component
    {
        var go = new GameObject(name);
        // The RectTransform is added before parenting and before the cast below, which needs the
        // transform to be a RectTransform.
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
        T c = go.AddComponent<T>();
        // When T is RawImage, the image just added takes the texture. For a Button, a RawImage is
        // added beside it to show the texture.
        if (texture != null) (go.GetComponent<RawImage>() ?? go.AddComponent<RawImage>()).texture = Resources.Load<Texture2D>(Gui + texture);
        return c;
    }

    /// <summary>A HUD counter: its icon, then the digits in the order GamePlayScript indexes them, each at
    /// its place on screen (xs), with a separator before the digit named in marks.</summary>
    static void Counter(Transform hud, string name, float y, string icon, float[] xs, params (int before, string name, string texture)[] marks)
    {
        var counter = new GameObject(name);
        counter.AddComponent<RectTransform>();
        counter.transform.SetParent(hud, false);
        // The icon sits 40 left of the leftmost digit, so for the time counter it lands at 370 -
        // 40 = 330.
        Ui<RawImage>(name + "_icon", counter.transform, xs.Min() - 40, y, icon);
        for (int i = 0; i < xs.Length; i++)
        {
            foreach (var mark in marks)
                if (mark.before == i) Ui<RawImage>(mark.name, counter.transform, (xs[i] + xs[i - 1]) / 2, y, mark.texture);
            // Each digit is named after the counter and its index, such as score_0, and starts out
            // showing dig_0.
            Ui<RawImage>(name + "_" + i, counter.transform, xs[i], y, "dig_0");
        }
    }

    static void Build()
    {
        new GameObject("AudioHolder") { tag = "AudioHolder" }.AddComponent<AudioHolder>();

        // The engine: its body is child 0, the wheels whose textures a train skin changes are
        // children 11, 13, 14 and 15, and it starts over the first tile facing along x.
        var train = new GameObject("Train");
        var car = new GameObject("SkyCar") { tag = "Player" };
        car.transform.SetParent(train.transform, false);
        // Turned 90 degrees about y, the car's forward axis points along +x.
        car.transform.position = new Vector3(8, 1.5f, 5);
        car.transform.rotation = Quaternion.Euler(0, 90, 0);
        string[] names = { "Body", "Sparks1", "Sparks2", "Sparks3", "WheelMeshFR", "WheelMeshRR", "DriveWheel", "WheelFrontRight",
            "WheelRearRight", "Chimney", "Cabin", "WheelFL", "Coupler", "WheelFR", "WheelRL", "WheelRR" };
        var parts = new GameObject[names.Length];
        // parts follows names by index. Entries 1 to 3 are the sparks for CarKeeper and 4 and 5
        // its wheel meshes. Entries 6 to 8 go to UpdateWheels, and 9, the chimney, is what the
        // smoke follows.
        for (int i = 0; i < names.Length; i++) parts[i] = Mesh(names[i], car.transform);
        parts[4].transform.localPosition = new Vector3(0, -0.7f, 2);
        parts[5].transform.localPosition = new Vector3(0, -0.7f, -2);
        parts[9].transform.localPosition = new Vector3(0, 2, 2);
        var body = car.AddComponent<Rigidbody>();
        body.mass = 40f;
        car.AddComponent<BoxCollider>().size = new Vector3(2, 2, 6);
        car.AddComponent<CarController>();
        CarKeeper keeper = car.AddComponent<CarKeeper>();
        keeper.sparks1 = parts[1];
        keeper.sparks2 = parts[2];
        keeper.sparks3 = parts[3];
        keeper.WheelMeshFR = parts[4];
        keeper.WheelMeshRR = parts[5];
        TrainEvents events = car.AddComponent<TrainEvents>();
        events.train = car;
        events.coinEffect = Effect("coinEffect");
        events.starEffect = Effect("starEffect");
        events.charcoalPileEffect = Effect("charcoalPileEffect");
        events.mailBagEffect = Effect("mailBagEffect");
        events.damageEffect = Effect("damageEffect");
        car.AddComponent<AudioSource>();
        UpdateWheels wheels = car.AddComponent<UpdateWheels>();
        wheels.trainWheel = parts[6];
        wheels.wheelFrontRight = parts[7];
        wheels.wheelRearRight = parts[8];
        for (int i = 1; i <= 2; i++)
        {
            GameObject wagon = Mesh("Wagon" + i, train.transform);
            // The wagons start at x 1 and -6, 7 apart and behind the car at 8. That is the same 7
            // that is set as wagon1_dist and wagon2_dist below.
            wagon.transform.position = new Vector3(8 - 7 * i, 1.5f, 5);
            wagon.AddComponent<WagonController>().follow = car;
            if (i == 1) keeper.wagon1 = wagon; else keeper.wagon2 = wagon;
        }

        foreach (string smoke in new[] { "TrainSmoke", "TrainSmoke_Pink" })
        {
            var go = new GameObject(smoke);
            go.AddComponent<ParticleSystem>();
            // Both smoke systems follow the chimney, parts[9].
            go.AddComponent<SmokeController>().follow = parts[9];
        }
        var camera = new GameObject("Main Camera");
        camera.AddComponent<CameraController>().follow = car;
        GameObject background = Mesh("Background", null);
        background.transform.position = new Vector3(0, 20, 60);
        background.AddComponent<BGController>().follow = car;
        GameObject clouds = Mesh("Clouds", null);
        clouds.transform.position = new Vector3(0, 60, 80);
        clouds.AddComponent<Shake>();

        var wall = new GameObject("RoomWall");
        foreach (string band in new[] { "RoomWallpaper", "RoomWallpaperTop", "RoomWallpaperBottom" })
            for (int i = 0; i < 5; i++)
            {
                GameObject paper = Mesh(band + i, wall.transform);
                // Each band has five panels 100 apart in x, from 0 to 400, at z 70. The top band
                // is at y 60, the main paper at 30 and the bottom band at 0.
                paper.transform.position = new Vector3(100 * i, band == "RoomWallpaperTop" ? 60 : band == "RoomWallpaper" ? 30 : 0, 70);
            }

        var controls = new GameObject("CarTiltControls");
        controls.AddComponent<Canvas>();
        Ui<Button>("Accelerator", controls.transform, 560, -280, "btn_accelerator");
        Ui<Button>("Brake", controls.transform, -560, -280, "btn_brake");
        // Only the horn is kept, to wire to HonkTheHorn at the end; the accelerator and brake get
        // no listener here.
        Button horn = Ui<Button>("Horn", controls.transform, 400, -280, "btn_horn");

        var info = new GameObject("GameInfo");
        info.AddComponent<Canvas>();
        info.AddComponent<LoadingScreen>();
        Transform hud = info.transform;
        Counter(hud, "score", 320, "icon_score", new float[] { -560, -530, -500, -450, -420, -390 }, (3, "score_comma", "sep_comma"));
        // The coal xs run right to left, so digit 0 is the rightmost at -470, as with time. The
        // score's digit 0 is its leftmost.
        Counter(hud, "coal", 260, "icon_coal", new float[] { -470, -500, -530 });
        // The dot falls before digit 2 at (530 + 480) / 2 = 505, and the colon before digit 4 at
        // (450 + 400) / 2 = 425.
        Counter(hud, "time", 320, "icon_time", new float[] { 560, 530, 480, 450, 400, 370 }, (2, "time_dot", "sep_dot"), (4, "time_colon", "sep_colon"));
        Counter(hud, "star_count", 260, "icon_star", new float[] { 40 });
        Counter(hud, "mailbag_count", 260, "icon_mailbag", new float[] { 160, 190 });
        Ui<RawImage>("gameOver", hud, 0, 0, "gameOver");
        Ui<RawImage>("dangerCountdown", hud, 0, 120);
        // This image is placed at y 3000, far above the other HUD elements.
        Ui<RawImage>("rawCountdown", hud, 0, 3000);
        Ui<RawImage>("endoflevel", hud, 0, 0);
        Button restart = Ui<Button>("restart", hud, 520, 240, "btn_restart");
        Button menu = Ui<Button>("menu", hud, 600, 240, "btn_menu");

        var seed = new GameObject("GameSeed") { tag = "GameSeed" };
        GamePlayScript play = seed.AddComponent<GamePlayScript>();
        play.coal = 100f;
        play.wagon1_dist = 7f;
        play.wagon2_dist = 7f;
        play.minDist = 5f;
        // The three buttons call GamePlayScript directly, so Host.Click on Horn, restart or menu
        // runs these methods.
        horn.onClick.AddListener(play.HonkTheHorn);
        restart.onClick.AddListener(play.restartGame);
        menu.onClick.AddListener(play.goToMenu);
    }

    /// <summary>A small effect the train's events copy where an item was taken; kept out of the scene.</summary>
    static GameObject Effect(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<ParticleSystem>();
        // The same registered object is what TrainEvents keeps in its effect fields.
        Engine.RegisterPrefab("Prefabs/Effects/" + name, go);
        return go;
    }
}
