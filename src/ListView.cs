/*
 * Splits the component's area into a fixed number of stacked rows, each paired with the same
 * button image, and scrolls them together by a pixel offset. The constructor also builds a black
 * and white mask from the image's alpha.
 */
using UnityEngine;
public class ListView : GUIComponent{
    protected int elementsCountVisible = 0;

	protected Rect[] elementsRects;
	protected Texture2D[] elementsImages;

    protected Texture2D maskWindow;
    public ListView(int elements, string rectFile, string imgFile) : base(imgFile, rectFile) {
        elementsCountVisible = elements;

        maskWindow = new Texture2D(compImg.width, compImg.height);

        for (int i = 0; i < compImg.width; i++) {
            for (int j = 0; j < compImg.height; j++) {
                // Pixels under half alpha become opaque black and the rest opaque white.
                if (compImg.GetPixel(i, j).a < 0.5){
                    maskWindow.SetPixel(i, j, new Color(0f, 0f, 0f, 1f)); continue; }
                maskWindow.SetPixel(i, j, new Color(1f, 1f, 1f, 1f));
            }
        }
        GetElementsRects();
    }
    private Rect[] GetElementsRects() {
        elementsRects = new Rect[elementsCountVisible];
        elementsImages = new Texture2D[elementsCountVisible];

		// Each row is 2 pixels taller than an even split, so rows overlap slightly; a 300-high
		// area with 3 rows gives 102-high rows at y, y+102 and y+204.
		float height = (this.rectArea.height / (this.elementsCountVisible)) + 2;
		float initialY = rectArea.y;

		for (int i = 0; i < this.elementsCountVisible; i++) {
			elementsRects[i] = new Rect(rectArea.x, initialY, rectArea.width, height);
			initialY += height;
		    

			Texture2D img = Resources.Load("Images/Menus/btnTeste") as Texture2D;
			elementsImages[i] = img;
		}
        return elementsRects;
    }

	public void Roll(int displacement){
		for(int i = 0; i < elementsRects.Length; i ++){
			elementsRects[i].y += displacement;
		}
	}
}
