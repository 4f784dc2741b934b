// The host's tool scenes "DebugStage" and "StageBuilder".
using UnityEngine;

public static class ToolScenes
{
    public static void Register()
    {
        Engine.RegisterScene("DebugStage", BuildDebugStage);
        Engine.RegisterScene("StageBuilder", BuildStageBuilder);
    }

    static void BuildDebugStage()
    {
        AppHolderData.CreateNew();
        new GameObject("DebugStageLoader").AddComponent<DebugStageLoader>();
        new GameObject("ObjectCatcher").AddComponent<ObjectCatcher>();
        new GameObject("SettingsGUI").AddComponent<SettingsGUI>();
    }

    /// <summary>Four tiles along x, off the tens, and an ornament beside the first, off the track.</summary>
    static void BuildStageBuilder()
    {
        // The builder object stands at x -50, away from the tiles.
        new GameObject("StageBuilder").AddComponent<StageBuilder>().transform.position = new Vector3(-50f, 0f, 0f);
        Tile("TILE_Straight_A", new Vector3(0.4f, 0f, -2f));
        Tile("TILE_Hole_A", new Vector3(9.7f, 0f, 1f));
        Tile("TILE_Bridge_A", new Vector3(21f, 3f, 0f));
        Tile("STATION_FINISH", new Vector3(28.5f, 8f, 0f));
        new GameObject("ORN_Tree_A").transform.position = new Vector3(-3f, 0f, 6f);
    }

    static void Tile(string name, Vector3 position)
    {
        var tile = new GameObject(name);
        // Each tile gets three points at local x -4, 0 and 4, named COLL_ with an underscore,
        // unlike GamePlayScene's tiles.
        for (int i = 0; i < 3; i++)
        {
            var point = new GameObject("COLL_" + i);
            point.transform.SetParent(tile.transform, false);
            point.transform.localPosition = new Vector3(i * 4f - 4f, 0f, 0f);
        }
        // The mesh child is an empty object named MESH_ plus the tile's name, with no mesh
        // component.
        new GameObject("MESH_" + name).transform.SetParent(tile.transform, false);
        // The position is set after the children, which keep their local offsets, so
        // TILE_Straight_A's points land at x -3.6, 0.4 and 4.4.
        tile.transform.position = position;
    }
}
