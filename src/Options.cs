/*
 * Runs the menu scene. On start it loads every prefab under Prefabs/SettingsScreens into one array
 * with a name-to-index map and shows the main menu. It then builds one object per screen, and all
 * of them share that array, the map, the canvas and LoadScreen as their navigation callback. A
 * screen moves to another by calling LoadScreen, which unloads the current screen, picks the next
 * one by title and loads it. The screens do not derive from MonoBehaviour, so their shop downloads
 * and the gameplay scene load run as coroutines started on this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using Object = UnityEngine.Object;

public class Options : MonoBehaviour {
	private Canvas canvas;
	private AppHolderData appHolder;
	private RectTransform rectTitle;
	private RawImage rawTitle;
	private int titleScreenFraction;
	private int groupNameScreenFraction = 12; // screen divisor factor to define size of grp name title
	private int optionNameScreenFraction = 14; // screen divisor factor to define size of opt captions

	private GUIWritter guiwri;
	private GUIWritter guiwriout;

	// stage vars
	private WWW www;
	private string serverURL;
	
	/// <summary>
	/// The screen now shown. LoadScreen replaces it, and Update and ProcessLoadingMessage read its
	/// Loading flag.
	/// </summary>
	private OptionsAbstract optionScreen;

	// gui props
	private List<GameObject> lstButtons;
	private List<GameObject> lstToggles;
	private List<GameObject> lstSliders;
	private List<GameObject> lstTitles;
	private Object[] guiAssets;
	/// <summary>
	/// Maps each prefab name to its index in guiAssets. LoadGUIAssets fills it with Dictionary.Add,
	/// so two prefabs with the same name throw.
	/// </summary>
	private Dictionary<string, int> guiAssetsIndex;
	private List<GUIProps> guiItems;

	private GameObject standardMessage;
	private GameObject textObject;
	private Text messageText;
	private string dots;
	private GameObject recapMenu;

	private bool videoloaded = false;
	private bool playingvideo = false;

	private bool isInGame = false;

	private MainMenuScreen mainMenuScreen;
	private SettingsScreen settingsScreen;
	private StageSelectScreen stageSelectScreen;
	private TrainSelectScreen trainSelectScreen;
	private ShopScreen shopScreen;
	private LoadingScreen loadingScreen;
	
	// Use this for initialization
	void Start () 
	{
		ProceedAppHolder();

		serverURL = "http://games.example/madbaron/shop/shoplist.txt";

		canvas = FindObjectOfType<Canvas>();
		
		// The map and the asset array must both be filled before any screen is built, because
		// screens find their prefabs through them.
		guiAssetsIndex = new Dictionary<string, int>();
		LoadGUIAssets();
		
		guiItems = null;
		
		// This first MainMenuScreen is separate from mainMenuScreen built below, so going back to
		// "Main" switches to the second one.
		optionScreen = new MainMenuScreen( ref guiAssets, ref guiAssetsIndex, canvas, LoadScreen );
		optionScreen.Load();
		
		// Read right after Load, so it holds whatever the main menu's Load assigned.
		standardMessage = optionScreen.LoadMessageObject;
		dots = string.Empty;
		textObject = GameObject.Find("ScreenBackground/StandardMessage");
		messageText = GameObject.Find("ScreenBackground/StandardMessage").GetComponent<Text>(); 
		
		isInGame = SceneManager.GetActiveScene().name == "Settings";
		
		// created here so the common stuff is created only once (e.g. GUI Assets, Sounds)
		mainMenuScreen = new MainMenuScreen( ref guiAssets, ref guiAssetsIndex, canvas, LoadScreen );
		settingsScreen = new SettingsScreen( ref guiAssets, ref guiAssetsIndex, canvas, LoadScreen );
		stageSelectScreen = new StageSelectScreen(ref guiAssets, ref guiAssetsIndex, canvas, LoadScreen);
		// Replaces the empty dictionary the base constructor set, so ChangeSubImage on this screen
		// looks in the "skin" bundle's screenshots first.
		stageSelectScreen.screenshots = new AssetBundleManager().GetScreenshots("skin");
		trainSelectScreen = new TrainSelectScreen(ref guiAssets, ref guiAssetsIndex, canvas, LoadScreen);
		shopScreen = new ShopScreen(ref guiAssets, ref guiAssetsIndex, canvas, LoadScreen);
		loadingScreen = this.gameObject.AddComponent<LoadingScreen>();
		loadingScreen.IsLoading = false;

		optionScreen.Loading = false;

	}
	
	// Update is called once per frame
	void Update () 
	{
		// Update only raises IsLoading; clearing it is left to other code.
		if (optionScreen!=null && optionScreen.Loading){
			loadingScreen.IsLoading = true;
		}
	}

	// find appholder. If none, create a new one. If already exists, don't create another. Used in all scenes.
	void ProceedAppHolder(){
		AppHolderData.TryGet();
	}

	/// <summary>
	/// Sets the height to the canvas height divided by fractionHeight and keeps the image's aspect
	/// ratio. For example, canvas height 720 with fraction 12 gives 60, and a 300x100 texture then
	/// gives width 180. Integer division truncates, and nothing changes if the image has no
	/// texture.
	/// </summary>
	void SizeComponent(ref RectTransform comp, int fractionHeight){
		// handle height. Width is resized accordingly to keep aspect ratio
		if (comp!=null) {
			RectTransform rCanvas = canvas.GetComponent<RectTransform>();
			RawImage rCanv = canvas.GetComponent<RawImage>();
			RectTransform rComp = comp;
			RawImage rImg = comp.GetComponent<RawImage>();
			if (rImg!=null && rImg.texture!=null) {
				int scW = rCanv.texture.width;
				int scH = rCanv.texture.height;
				int imgW = rImg.texture.width;
				int imgH = rImg.texture.height;
				int bkgWidth = (int)rCanvas.sizeDelta.x; 
				int bkgHeight = (int)rCanvas.sizeDelta.y;
				int height = bkgHeight / fractionHeight;
				int width = height * imgW / imgH;
				comp.sizeDelta = new Vector2( width, height );
			}
		}
	}

	void UnloadScreen(){
		
		// loop around buttons
		if (lstButtons!=null && lstButtons.Count > 0){
			// The loop runs backward so RemoveAt never shifts items that have not been visited
			// yet.
			for ( int i=lstButtons.Count - 1; i>=0; --i){
				Destroy(lstButtons[i]);
				lstButtons.RemoveAt(i);
			}
		}
		
		// loop around toggles
		if (lstToggles!=null && lstToggles.Count > 0){
			for ( int i=lstToggles.Count - 1; i>=0; --i){
				Destroy(lstToggles[i]);
				lstToggles.RemoveAt(i);
			}
		}
		
		// loop around sliders
		if (lstSliders!=null && lstSliders.Count > 0){
			for ( int i=lstSliders.Count - 1; i>=0; --i){
				Destroy(lstSliders[i]);
				lstSliders.RemoveAt(i);
			}
		}
		
		// loop around titles
		if (lstTitles!=null && lstTitles.Count > 0){
			for ( int i=lstTitles.Count - 1; i>=0; --i){
				Destroy(lstTitles[i]);
				lstTitles.RemoveAt(i);
			}
		}
		
		// unset bkg
		rawTitle.texture = null;

	}

	/// <summary>
	/// Called by screens through their LoadMethod delegate. An unknown title leaves optionScreen
	/// unchanged, so the same screen is unloaded and loaded again.
	/// </summary>
	public void LoadScreen(string title)
	{
		optionScreen.UnloadScreen();
	
		switch(title){
		case "Main":
			optionScreen= mainMenuScreen;
			break;
		case "Settings":
			optionScreen = settingsScreen;
			break;
		case "LevelSelect":
			// Lets the stage select screen start the scene load through LoadGamePlay.
			stageSelectScreen.gameplayLoad = new StageSelectScreen.GamePlayLoadDelegate(LoadGamePlay);
			optionScreen = stageSelectScreen;
			break;
		case "TrainSelect":
			optionScreen=trainSelectScreen;
			break;
		case "Shop":
			// Opens the request for the shop list and hands the shop the three coroutine starters
			// it uses for its downloads.
			www = new WWW( serverURL );
			shopScreen.IdentifyDelegates(ReadXmlServer, ReadImages, DownloadStage);
			optionScreen = shopScreen;
			break;
		case "ConfirmQuit":
			// Unlike the other screens, a new ExitScreen is built on each request.
			optionScreen = new ExitScreen( ref guiAssets, ref guiAssetsIndex, canvas, LoadScreen);
			break;
		}
		
		optionScreen.Load();
	}

	void LoadGUIAssets(){
		
		guiAssets = Resources.LoadAll("Prefabs/SettingsScreens");
		for (int i=0; i<guiAssets.Length; ++i){
			// Every loaded asset is assumed to be a GameObject; any other type gives a null obj
			// here.
			GameObject obj = guiAssets[i] as GameObject;
			string name = obj.name;
			guiAssetsIndex.Add(name, i);
		}
	}

	/// METHOD INVOCATION -------------------------------------

	IEnumerator _ReadXmlServer(){
		// These casts only give a ShopScreen while the shop is the current screen.
		return (optionScreen as ShopScreen).GetXmlServer();
	}

	IEnumerator _ReadImages(){
		return (optionScreen as ShopScreen).GetImages();
	}

	IEnumerator _DownloadStages(){
		return (optionScreen as ShopScreen).DownloadStage();
	}

	public void ReadXmlServer(){
		// The coroutine is started by its string name, so the name must match the method exactly.
		StartCoroutine("_ReadXmlServer");
	}

	public void ReadImages(){
		StartCoroutine("_ReadImages");
	}

	public void DownloadStage(){
		StartCoroutine("_DownloadStages");
	}

	/// <summary>
	/// Adds one " ." on each call while loading and clears the dots once there are ten. The message
	/// therefore shows one to nine dot groups and then none, in a cycle.
	/// </summary>
	void ProcessLoadingMessage(){
		if (optionScreen!=null && optionScreen.Loading) {
			dots += " .";
			if (dots==" . . . . . . . . . .") {
				dots = string.Empty;
			}
			messageText.text = optionScreen.LoadMessage + dots;
		}else{
			messageText.text = string.Empty;
		}
	}

	public void LoadGamePlay(){
		StartCoroutine("LoadLevelAsync");
	}

	// LOADING METHODS

	IEnumerator LoadLevelAsync(){
		// Set before the load starts so that Update turns the loading screen on. The async
		// operation itself is not awaited.
		optionScreen.Loading = true;
		SceneManager.LoadSceneAsync("GamePlay");
		yield return new WaitForEndOfFrame();
	}
}
