// The host's "GamePlay" scene and the gameplay prefabs.
using UnityEngine;

public static class GamePlayScene
{
    public static void Register()
    {
    }
}
