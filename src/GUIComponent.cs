/*
 * Wraps a texture loaded from Resources with a screen-space rectangle and draws it through the
 * immediate-mode GUI. The rectangle is either the whole screen or derived from a mask image:
 * GetRect finds the mask's opaque bounds and scales them from image pixels to screen pixels.
 * Setter-only properties replace one field of the rectangle at a time. Static helpers turn
 * textures into sprites and join two textures side by side.
 */
using UnityEngine;

public class GUIComponent
{
    protected Rect rectArea;
    protected Texture2D compImg;

    protected int guiWidth, guiHeight;

    public GUIComponent(string imgComponent, string rectFile = "")
    {
        // With no rect file the component fills the screen; otherwise the rect file must name a
        // loadable texture, since GetRect reads its size at once.
        rectArea = rectFile != string.Empty ? GetRect(rectFile) : new Rect(0,0, Screen.width, Screen.height);
        compImg = Resources.Load(imgComponent) as Texture2D;
    }

    public Rect rect { get { return rectArea; } }
    public Texture2D CompImg { get { return compImg; } }
    public float RectX {
        // Rect is a struct, so each setter builds a new one with only that field changed.
        set {
            rectArea = new Rect(value, rectArea.y, rectArea.width, rectArea.height);
        }
    }
    public float RectY {
        set {
            rectArea = new Rect(rectArea.x, value, rectArea.width, rectArea.height);
        }
    }
    public float RectW {
        set {
            rectArea = new Rect(rectArea.x, rectArea.y, value, rectArea.height);
        }
    }
    public float RectH {
        set {
            rectArea = new Rect(rectArea.x, rectArea.y, rectArea.width, value);
        }
    }

    protected Rect GetRect(string rectFile) {
        
        //Draw the components according to screen resolution and the information in the rects;
        Rect rect = new Rect();
        Texture2D rectImg = Resources.Load(rectFile) as Texture2D;

        //Get the rect and it's proprieties
        int largue = rectImg.width;
        int height = rectImg.height;
        
        int x = 0, y = 0; // Left and lower limit
        int w = 0, h = 0; // Right and top limit
        bool fim = false;
        
        //for X and Y min
        for (int i = 0; i < largue; i++)
        {
            for (int j = 0; j < height; j++)
            {
                // The leftmost column holding a pixel with alpha above 0.03 gives x; y is flipped
                // because texture rows count up from the bottom while GUI rects count down from
                // the top.
                if (rectImg.GetPixel(i, j).a > 0.03f)
                {
                    x = i;
                    y = height - j;
                    fim = true;
                    break;
                }
            }
            if (fim == true)
                break;            
        }

		//for X and Y max
        fim = false;
        // The second scan walks from the right and the top to find the opposite corner.
        for (int i = largue; i >= 0; i--)
        {
            for (int j = height; j >= 0; j--)
            {
                if (rectImg.GetPixel(i, j).a > 0.03f)
                {
                    w = i;
                    h = height - j;
                    fim = true;
                    break;
                }
            }
            if (fim == true)
                break;         
        }

        int width = w - x;
		int heigh = h - y;
		
		float stepW = (float)Screen.width / largue;
		float stepH = (float)Screen.height / height;

		// Example: a 200x100 mask on a 1000x500 screen gives steps of 5; x=20, w=60, y=30, h=70
		// yield a rect at (100, 350) of 200 by 200, since realY works out to h times stepH.
		float realX = x * stepW;
		float realY = (heigh + y) * stepH;
		float realW = width * stepW;
		float realH = Mathf.Abs(heigh * stepH);

		
		rect = new Rect(realX, realY, realW, realH);

        return rect;
    }

    public  void DrawComponent() { GUI.DrawTexture(rectArea, compImg); }

    public static Sprite TurnToSprite(Texture2D tex) {
        // The sprite pivot sits at the left edge, halfway up.
        Sprite largeSprite = Sprite.Create(
            tex,
            new Rect(0, 0, tex.width, tex.height),
            new Vector2(0, 0.5f));
        return largeSprite;
    }
    public static Sprite TurnToSprite(string path) {
        Sprite spr = Resources.Load<Sprite>(path);
        return spr;
    }

    /// <summary>
    /// Places tex2 to the right of tex1, both from the bottom row.
    /// </summary>
    public static Texture2D Combine(Texture2D tex1, Texture2D tex2) {
        int textLargue = tex1.width + tex2.width;
        int textHeight = (tex1.height > tex2.height) ? tex1.height : tex2.height;
        // SetPixel changes stay in the CPU copy until Apply is called, which this method does not
        // do.
        Texture2D combinedTex = new Texture2D(textLargue, textHeight);

        for (int i = 0; i < tex1.width; i++)
        {
            for (int j = 0; j < tex1.height; j++)
            {
                combinedTex.SetPixel(i, j, tex1.GetPixel(i, j));
            }
        }
        for (int i = tex1.width; i < textLargue; i++)
        {
            for (int j = 0; j < tex2.height; j++)
            {
                combinedTex.SetPixel(i, j, tex2.GetPixel(i - tex1.width, j));
            }
        }

        return combinedTex;
    }
}
