/*
 * Shows a loading overlay through the immediate-mode GUI while IsLoading is true. The overlay is a
 * full-screen background, a title and a train icon that slides right and wraps back to its start.
 * UpdateTrain raises IsLoading and starts the LoadingLevel coroutine by name, which clears
 * IsLoading again.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour {
	
	private GUIComponent guiBackGround;
    private GUIComponent guiLoadingLetter;
    private GUIComponent guiTrainIcon;

	private bool isAnimating;
    private float startX;
	private float endX;

    private  AsyncOperation asyncLoader;

	LoadingScreen loadSc;
	
    public bool IsLoading { get; set; }
    public UnityEngine.SceneManagement.Scene Sc { get; set; }

    #region "------ROUTINES------ "

    void Start () {
        guiLoadingLetter = new GUIComponent("Images/TTL_loading", "Images/Menus/rect_Loading");
        guiBackGround = new GUIComponent("Images/MB_General_BG", string.Empty);
        guiTrainIcon = new GUIComponent("Images/icon_load", "Images/Menus/rect_TrainIcon");

        IsLoading = false;
        this.startX = this.guiTrainIcon.rect.x;
        // endX mirrors the left margin: the icon wraps once its left edge passes the point where
        // its right edge would be as far from the right screen edge as it started from the left.
        this.endX = Screen.width - startX - this.guiTrainIcon.rect.width;

        this.isAnimating = false;
    }
	
	void Update () {
        if (this.IsLoading) {
            // Moves 160 screen pixels per second regardless of frame rate.
            this.guiTrainIcon.RectX = this.guiTrainIcon.rect.x + 160.0f * Time.deltaTime;

            if (this.guiTrainIcon.rect.x > this.endX) {
                this.guiTrainIcon.RectX = this.startX;
            }
        }
    }

    public void UpdateTrain() {
        this.IsLoading = true;
        this.StartCoroutine("LoadingLevel");
    }
    private IEnumerator LoadingLevel() {

        this.IsLoading = false;
        yield return null; 
    }

    IEnumerator AnimateLoading() {
        yield return null; 
    }
    void OnGUI() {
        if (this.IsLoading) {
            this.guiBackGround.DrawComponent();
            this.guiLoadingLetter.DrawComponent();
            this.guiTrainIcon.DrawComponent();


        }
    }
    #endregion
}
