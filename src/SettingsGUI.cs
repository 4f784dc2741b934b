/*
 * Builds a GUIWritter texture once in Start, then draws it on every OnGUI pass.
 */
using UnityEngine;

public class SettingsGUI : MonoBehaviour
{
    GUIWritter gwr;
    Rect rect;

    public SettingsGUI() { }

    void Start()
    {
        gwr = new GUIWritter("Indicator");
        gwr.Write(":11111;");
        // Screen.height is read only here, so a 1080-pixel screen puts the top at y 540 even after
        // a resize.
        rect = new Rect(0, Screen.height / 2, 100, 20);
    }
    
    void Update()
    { }

    void OnGUI()
    {
        GUI.DrawTexture(rect, gwr.WrittenTexture);
    }
}
