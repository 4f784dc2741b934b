/*
 * Holds the game-wide settings and progress: selected level, skin, language and train, audio
 * settings, completed levels, and the level and train catalogs. It lives on a GameObject tagged
 * "GameController", and PlayerPrefsManager persists it. TryGet finds that object or builds it
 * through CreateNew, which loads prefs and seeds defaults when no "Language" key is stored.
 * LoadPlayerPrefs overlays stored values onto the current ones, and SavePlayerPrefs writes every
 * field back. CreateDefaultData resets the fields, rebuilds the catalogs with CreateLists and
 * saves them at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppHolderData : MonoBehaviour {
	
	/// <summary>
	/// CreateDefaultData resets both indexes to 0, but neither is handed to PlayerPrefsManager, so
	/// they do not survive a reload.
	/// </summary>
	public int actualLevelIndex = 0;
	public int actualTrainIndex = 0;

	public string SelectedLevelMap { get; set; }
	public string SelectedMapSkin { get; set; }

	public string Language { get; set; }

	// adicionado para as telas que exibem o nome e nao a sigla
	public string languageName { get; set; }
		
	public string SelectedTrain { get; set; }	
	public bool AudioOn { get; set; }
	public float AudioVolume { get; set; }
	
	public List<string> CompletedLevels { get; set; }	
	/// <summary>
	/// CreateLists fills this in a fixed order. LoadPlayerPrefs replaces it with the stored list
	/// whenever that list holds at least one entry.
	/// </summary>
	public List<LevelContent> levelContent {get; set ;}	
	public List<TrainContent> trainContent {get; set ;}
	
	public AudioListener audioListn { get; set; }
	public bool InfiniteCoal { get; set; }
	
	// Use this for initialization
	void Start () {
		// Prefs are loaded here even when CreateNew already loaded them. Defaults are written only
		// when no stored level list came back, so a fresh component with a null list always gets
		// defaults.
		LoadPlayerPrefs ();
		if (levelContent == null || (levelContent != null && levelContent.Count == 0)) {
			CreateDefaultData (this);
		}
		// On an object built by CreateNew this picks up the AudioListener added there.
		audioListn = gameObject.GetComponent<AudioListener> ();
	}

	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Fields are reset on this instance, while the lists are filled and saved through appHolder.
	/// Every call shown passes the instance itself.
	/// </summary>
	public void CreateDefaultData(AppHolderData appHolder) {
		SelectedLevelMap = "Stage_Country_1";
		SelectedMapSkin = "country";
		Language = "ENG";
		languageName = "English";
		SelectedTrain = "MAD BARON";
		AudioOn = true;
		AudioVolume = 0.5f;

		// Fresh empty lists are needed because CreateLists only creates a list when it is null.
		// Without them the nine levels and three trains would be appended after existing entries.
		CompletedLevels = new List<string> ();
		levelContent = new List<LevelContent> (); 
		trainContent = new List<TrainContent> ();
		
		actualLevelIndex = 0;		
		actualTrainIndex = 0;

		CreateLists(appHolder);
		
		appHolder.SavePlayerPrefs ();
	}
	
	/// <summary>
	/// The "GameController" tag is how TryGet and AudioHolder find this object. The far-off
	/// position keeps the cube away from the scene origin.
	/// </summary>
	public static void CreateNew() {
		GameObject glObj = GameObject.CreatePrimitive (PrimitiveType.Cube);
		glObj.tag = "GameController";
		glObj.name = "cubeAppData";
		glObj.AddComponent<LoadingScreen> ();
		glObj.transform.position = new Vector3 (-1000f, 1000f, 0);
		AppHolderData appHolder = glObj.AddComponent<AppHolderData> ();
		appHolder.audioListn = glObj.AddComponent<AudioListener> ();
		appHolder.audioListn.enabled = true;
		appHolder.LoadPlayerPrefs ();
		// This reads the stored key directly, so a missing or empty "Language" entry counts as a
		// first run even if other keys exist.
		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("Language"))) {
			appHolder.CreateDefaultData (appHolder);			
		}
	}
	
	/// <summary>
	/// Always replaces CompletedLevels with an empty list, then appends nine levels (three each for
	/// "country", "ice" and "desert") and three trains. Only the first level is unlocked. MAD BARON
	/// and BARONESS are unlocked, and MAD BARON is selected. identityWord and mapText use the same
	/// strings as the SelectedMapSkin and SelectedLevelMap defaults.
	/// </summary>
	public static void CreateLists(AppHolderData appHolder)
	{
		appHolder.CompletedLevels = new List<string> ();
		if (appHolder.levelContent == null) {
			appHolder.levelContent = new List<LevelContent> ();
		}
		appHolder.levelContent.Add (new LevelContent{
			descritiveName = "BIRDS WHISTLE",
			identityWord = "country",
			mapText = "Stage_Country_1",
			locked = false,
			screenshot = "thumb_Country_1",
			star1 = false,
			star2 = false,
			star3 = false
		});
		appHolder.levelContent.Add (new LevelContent {
			descritiveName = "RUNNING THE FIELDS",
			identityWord = "country",
			mapText = "Stage_Country_2",
			locked = true,
			screenshot = "thumb_Country_2",
			star1 = false,
			star2 = false,
			star3 = false
		});
		appHolder.levelContent.Add (new LevelContent {
			descritiveName = "OLD TRAIN\nCROSS A FARM\nE YA E YA OH",
			identityWord = "country",
			mapText = "Stage_Country_3",
			locked = true,
			screenshot = "thumb_Country_3",
			star1 = false,
			star2 = false,
			star3 = false
		});
		
		appHolder.levelContent.Add (new LevelContent {
			descritiveName = "SNOW WALTZ",
			identityWord = "ice",
			mapText = "Stage_Ice_1",
			locked = true,
			screenshot = "thumb_Ice_1" ,
			star1 = false,
			star2 = false,
			star3 = false
		});
		appHolder.levelContent.Add (new LevelContent {
			descritiveName = "NORTHERN LIGHTS",
			identityWord = "ice",
			mapText = "Stage_Ice_2",
			locked = true,
			screenshot = "thumb_Ice_2",
			star1 = false,
			star2 = false,
			star3 = false
		});
		appHolder.levelContent.Add (new LevelContent {
			descritiveName = "WINTER EVENTS",
			identityWord = "ice",
			mapText = "Stage_Ice_3",
			locked = true,
			screenshot = "thumb_Ice_3",
			star1 = false,
			star2 = false,
			star3 = false
		});

		appHolder.levelContent.Add(new LevelContent{
			descritiveName = "LET ME\nPLAY A BANJO", 
			identityWord = "desert", 
			mapText = "Stage_Desert_1", 
			locked = true,
			screenshot = "thumb_Desert_1",
			star1 = false,
			star2 = false,
			star3 = false
		});
		appHolder.levelContent.Add(new LevelContent{
			descritiveName = "OLD WEST LAW", 
			identityWord = "desert", 
			mapText = "Stage_Desert_2",
			locked = true,
			screenshot = "thumb_Desert_2",
			star1 = false,
			star2 = false,
			star3 = false
		});
		appHolder.levelContent.Add(new LevelContent{
			descritiveName = "WHAT DO YOU WANT,\nSTRANGER?", 
			identityWord = "desert", 
			mapText = "Stage_Desert_3",
			locked = true,
			screenshot = "thumb_Desert_3",
			star1 = false,
			star2 = false,
			star3 = false
		});

		if(appHolder.trainContent == null)
		{
			appHolder.trainContent = new List<TrainContent>();
		}
		appHolder.trainContent.Add(new TrainContent {
			descritiveName = "MAD BARON",
			prefabName = "prf_MadBaron",
			locked = false,
			screenshot = "thumb_MadBaron",
			selected = true
		});
		appHolder.trainContent.Add (new TrainContent {
			descritiveName = "BARONESS",
			prefabName = "prf_Baroness",
			locked = false,
			screenshot = "thumb_Baroness",
			selected = false
		});
		appHolder.trainContent.Add(new TrainContent 
		{ 	
			descritiveName = "HIROSHI",
			prefabName = "prf_Hiroshi",
			locked = true,
			screenshot = "thumb_Hiroshi",
			selected = false
		});
	}
	
	public static AppHolderData TryGet()
	{
		GameObject glObj = GameObject.FindGameObjectWithTag("GameController");
		if(glObj != null)
		{
			AppHolderData appData = glObj.GetComponent<AppHolderData>();
			if(appData != null)
			{
				// If only one list is null, CreateLists still appends to the other, so that list
				// gains duplicate entries.
				if(appData.levelContent == null ||
				   appData.trainContent == null)
				{
					CreateLists(appData);
				}
				return appData;
			}

			// A tagged object without the component gets a second object created.
			AppHolderData.CreateNew();
			// Looks for any AppHolderData in the scene, such as the one CreateNew has just added.
			glObj = FindObjectOfType<AppHolderData>().gameObject;
			appData = glObj.GetComponent<AppHolderData>();

			return (appData);
		}
		else
		{
			// With no tagged object in the scene, one is built and then found again by its tag.
			AppHolderData.CreateNew();
			glObj = GameObject.FindGameObjectWithTag("GameController");
			AppHolderData appData = glObj.GetComponent<AppHolderData>();
			
			return (appData);
		}
	}

	public void LoadPlayerPrefs()
	{
		PlayerPrefsManager prefsManager = new PlayerPrefsManager ();
		prefsManager.LoadPlayerPrefs ();
		// A stored string is used unless it equals the empty string. For example, a stored
		// Language of "" with a current "ENG" keeps "ENG". AudioOn, AudioVolume and InfiniteCoal
		// are copied unconditionally.
		SelectedLevelMap = prefsManager.SelectedLevelMap != string.Empty 
			? prefsManager.SelectedLevelMap : SelectedLevelMap;
		SelectedMapSkin = prefsManager.SelectedMapSkin != string.Empty 
			? prefsManager.SelectedMapSkin : SelectedMapSkin;
		Language = prefsManager.Language != string.Empty 
			? prefsManager.Language : Language;
		languageName = prefsManager.languageName != string.Empty 
			? prefsManager.languageName :languageName;  
		SelectedTrain = prefsManager.Train != string.Empty 
			? prefsManager.Train : SelectedTrain;
		AudioOn = prefsManager.AudioOn;
		AudioVolume = prefsManager.AudioVolume;
		// Lists are taken only when non-empty, and the manager's list objects themselves are
		// assigned.
		CompletedLevels = prefsManager.CompletedLevels.Count > 0
			? prefsManager.CompletedLevels : CompletedLevels;
		levelContent = prefsManager.levelContent.Count > 0
			? prefsManager.levelContent : levelContent;
		trainContent = prefsManager.trainContent.Count > 0
			? prefsManager.trainContent : trainContent;
		InfiniteCoal = prefsManager.InfiniteCoal;
	}
	
	/// <summary>
	/// Copies every field into a new PlayerPrefsManager, and its SavePlayerPrefs does the storing.
	/// </summary>
	public void SavePlayerPrefs()
	{
		PlayerPrefsManager prefsManager = new PlayerPrefsManager (); 
		prefsManager.SelectedLevelMap = SelectedLevelMap;
		prefsManager.SelectedMapSkin = SelectedMapSkin;
		prefsManager.Language = Language;
		prefsManager.languageName = languageName;
		prefsManager.Train = SelectedTrain;
		prefsManager.AudioOn = AudioOn;
		prefsManager.AudioVolume = AudioVolume;
		prefsManager.CompletedLevels = CompletedLevels;
		prefsManager.levelContent = levelContent;
		prefsManager.trainContent = trainContent;
		prefsManager.InfiniteCoal = InfiniteCoal;
		prefsManager.SavePlayerPrefs ();
	}
}

/// <summary>
/// A catalog entry for one stage. star1 to star3 are per-level flags that CreateLists sets false.
/// </summary>
public class LevelContent {
	public string descritiveName;
	public string identityWord;
	public string mapText;
	public bool locked;
	public bool star1;
	public bool star2;
	public bool star3;
	public string screenshot;
}

/// <summary>
/// A catalog entry for one train. descritiveName holds the value stored in SelectedTrain, such as
/// "MAD BARON".
/// </summary>
public class TrainContent
{
	public string descritiveName;
	public string prefabName;
	public bool locked;
	public string screenshot;
	public bool selected;
}
