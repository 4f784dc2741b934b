// The host's menu scene "Settings" and the menu's GUI prefabs.
using UnityEngine;
using UnityEngine.UI;

public static class MenuScene
{
    public static void Register()
    {
        Engine.RegisterScene("Settings", Build);
    }

    static void Build()
    {
        new GameObject("Options").AddComponent<Options>();
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<Purchaser>();
        var error = new GameObject("ErrorMessage");
        error.AddComponent<Text>();
        error.transform.SetParent(canvas.transform, false);
        var background = new GameObject("ScreenBackground");
        background.AddComponent<AudioHolder>();
        background.AddComponent<AudioSource>();
        var message = new GameObject("StandardMessage");
        message.AddComponent<Text>();
        message.transform.SetParent(background.transform, false);
    }
}
