// The host's menu scene "Settings" and the menu's GUI prefabs.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Register fills the prefab table with UI objects built in code and hands Build to the engine for
/// the "Settings" scene.
/// </summary>
public static class MenuScene
{
    const string Prefabs = "Prefabs/SettingsScreens/";

    public static void Register()
    {
        Engine.RegisterScene("Settings", Build);
        // Each of these is a Button with a child Text, made as a root object.
        foreach (string name in new[] { "prf_button_back", "prf_button_level_menu", "prf_button_train_menu", "prf_button_settings_menu",
            "prf_button_shop_menu", "prf_button_shutdown", "prf_button_yes", "prf_button_no", "prf_button" })
            Engine.RegisterPrefab(Prefabs + name, TextButton(name, null));
        Engine.RegisterPrefab(Prefabs + "prf_title", Ui<Text>("prf_title", null).gameObject);
        Engine.RegisterPrefab(Prefabs + "prf_image", Ui<RawImage>("prf_image", null).gameObject);
        Engine.RegisterPrefab(Prefabs + "prf_slider", Ui<Slider>("prf_slider", null).gameObject);

        Toggle toggle = Ui<Toggle>("prf_toggle", null);
        // The checkmark sits inside Background, and the toggle's graphic points at it.
        toggle.graphic = Ui<RawImage>("Checkmark", Ui<RawImage>("Background", toggle.transform).transform);
        Ui<Text>("Label", toggle.transform);
        Engine.RegisterPrefab(Prefabs + "prf_toggle", toggle.gameObject);

        Button stage = Ui<Button>("prf_stage_button", null);
        Ui<Text>("Text", stage.transform);
        // The stage button gets a child Text plus five RawImage children: three stars, a lock icon
        // and a thumbnail.
        foreach (string child in new[] { "Star1on", "Star2on", "Star3on", "icoLock", "Thumbnail" }) Ui<RawImage>(child, stage.transform);
        Engine.RegisterPrefab(Prefabs + "prf_stage_button", stage.gameObject);

        Button train = Ui<Button>("prf_train_button", null);
        Ui<RawImage>("Thumbnail", train.transform);
        Ui<Text>("Text", train.transform);
        Ui<RawImage>("icoShop", train.transform);
        Ui<RawImage>("icoChecked", train.transform);
        Engine.RegisterPrefab(Prefabs + "prf_train_button", train.gameObject);

        RawImage confirm = Ui<RawImage>("prf_confirm_buy", null);
        // The confirm dialog builds its own copies of these buttons, and prf_button_ok is not
        // registered as a prefab of its own.
        foreach (string child in new[] { "prf_button_no", "prf_button_yes", "prf_button_ok" }) TextButton(child, confirm.transform);
        Ui<Text>("txtConfirm", confirm.transform);
        Engine.RegisterPrefab(Prefabs + "prf_confirm_buy", confirm.gameObject);
    }

    static T Ui<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        // A null parent leaves the object a root.
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static GameObject TextButton(string name, Transform parent)
    {
        Button button = Ui<Button>(name, parent);
        Ui<Text>("Text", button.transform);
        return button.gameObject;
    }

    static void Build()
    {
        new GameObject("Options").AddComponent<Options>();
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<Purchaser>();
        // ErrorMessage is the canvas's only child here.
        var error = new GameObject("ErrorMessage");
        error.AddComponent<Text>();
        error.transform.SetParent(canvas.transform, false);
        var background = new GameObject("ScreenBackground");
        background.AddComponent<AudioHolder>();
        background.AddComponent<AudioSource>();
        // StandardMessage hangs under ScreenBackground, outside the Canvas.
        var message = new GameObject("StandardMessage");
        message.AddComponent<Text>();
        message.transform.SetParent(background.transform, false);
    }
}
