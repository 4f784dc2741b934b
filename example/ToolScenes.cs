// The host's tool scenes "DebugStage" and "StageBuilder".
using UnityEngine;

public static class ToolScenes
{
    public static void Register()
    {
    }
}
