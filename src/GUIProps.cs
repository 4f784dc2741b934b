/*
 * Holds one GUI item's prefab, placement, size, image and texts, defaulting to z -1, a 100 by 100
 * size and an empty image and text list.
 */
using UnityEngine;
using System.Collections.Generic;
public class GUIProps{
    public string prefabName;
    public string instanceName;
    public string imageFile;

    public Vector3 position;
    public Vector2 size;
    public List<string> texts;

    public GUIProps() {
        position = new Vector3(0, 0, -1);
        imageFile = string.Empty;
        size = new Vector2(100, 100);
        texts = new List<string>();
    }
}
