/*
 * A debug loader for stages. Start loads four item bundles and instantiates the first GameObject
 * returned at a fixed spot. It also loads a skin bundle's textures. OnGUI edits three text fields
 * every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class DebugStageLoader : MonoBehaviour {

	public string MapTxtFile{get;set;}
	public string MapSkin { get;set; }
	public string AssetBundlePath { get; set; }

	AppHolderData appHlData;
	Rect txtRect, txtSkinRect, txtBundleRect;

	List<GameObject> abObjects;

	void Start(){
		GameObject go = GameObject.FindGameObjectWithTag ("GameController");
		appHlData = go.GetComponent <AppHolderData> ();

		txtRect = new Rect (100f, 20f, 200f, 20f);
		txtSkinRect = new Rect (100f, 60f, 200f, 20f);
		txtBundleRect = new Rect (100f, 100f, 200f, 20f);

		MapTxtFile = string.Empty;
		MapSkin = string.Empty;
		AssetBundlePath = string.Empty;

		AssetBundleManager abm = new AssetBundleManager ();
		abm.Load ("items/coin_a");
		abm.LoadAllFromBundle ();
		abm.Load ("items/charcoal");
		abm.LoadAllFromBundle ();
		abm.Load ("items/mailbag");
		abm.LoadAllFromBundle ();
		abm.Load ("items/star_a");
		abm.LoadAllFromBundle ();
		abObjects = abm.LoadByType<GameObject>("prf_");
		GameObject g = Instantiate(abObjects[0]);
		g.transform.position = new Vector3 (0f, 1f, 60f);

		abm.Load ("skin/ice");
		abm.LoadAllFromBundle ();
		List <Texture2D> textures = abm.LoadByType<Texture2D>(string.Empty);
	}
		
	void Update () {
		// Return loads the GamePlay scene and keeps this object and the GameController alive
		// across the load. It then copies the typed map file and skin into AppHolderData.
		if (Input.GetKeyDown (KeyCode.Return)) {
			SceneManager.LoadScene("GamePlay");
			DontDestroyOnLoad (gameObject);
			DontDestroyOnLoad (GameObject.FindGameObjectWithTag ("GameController"));
			appHlData.SelectedLevelMap = MapTxtFile;
			appHlData.SelectedMapSkin = MapSkin;
		}
	}

	void OnGUI(){
		MapTxtFile = GUI.TextArea (txtRect, MapTxtFile);
		MapSkin	= GUI.TextArea(txtSkinRect, MapSkin);
		AssetBundlePath = GUI.TextArea (txtBundleRect, AssetBundlePath);
	}

}
