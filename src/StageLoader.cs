using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

/// <summary>
/// This is the map generator script.
/// </summary>
public class StageLoader {

	//Delegate for debug log writing
	public delegate void WriteDelegate(string message);

	//The collider setter from the Ground
	protected GroundTileBehaviour groundCollider;

	//Cursor to iterate the lists while instantiating phases
	protected int cursorTiles, cursorOrnaments;

	//How many tiles per time the Load method will instantiate
	protected int mapPieceSize;
	//General name used to load various textures of this map
	protected string skinName;

	/*
	 * Lists to store the data read from the external file
	 * lstTiles has for each row the format: NAME;X;Y;Z where
	 * NAME is the tiles name without the _nm.
	 * lstOrnaments has for each row the format: NAME;X;Y;Z where
	 * NAME is the ornaments name without the _nm.
	 * PRF_ obstacle items also stay in the lstTiles list, but they
	 * have a _nm between the name and the coordinates, separated by semicolon too.
	 */
	protected List<string> lstTiles, lstOrnaments;
	protected List<string> lstRolingStones;
	/*
	 * Since the map will be loaded by parts we store each block
	 * of instantiated objects in the list, generating lists of lists.
	 */
	protected List<List<GameObject>> sublstTiles, sublstOrnaments;
	protected List<string> lstCoins, lstItens;

	/*
	 * Store the textures names per skint that will replace
	 * the generic textures and others skin related. 
	 */
	protected string railsTex1,
	                railsTex2;
	protected string holeTex;
	protected string sideInfinity;
	protected string wall;
	protected string wallTop,
	wallBottom;

	//how many tiles are in the current piece to be instantiated
	protected int totalTiles;

	/*
	 * Collections to store the objects (textures and prefabs)
	 * loaded from the bundles.
	 */
	protected Dictionary<string, Texture2D> collTextures;
	protected Dictionary<string, GameObject> collOrnaments;
	protected Dictionary<string, Object> collItems;
	protected Dictionary<string, Object> collTiles;
	protected Dictionary<string, Object> collObstacles;
	protected Dictionary<string, TextAsset> collMaps;

	//Set of wallps to be intantiated around the room
	public List<GameObject> topWallpapers {
		get;
		set;
	}
	public List<GameObject> bottonWallpapers {
		get;
		set;
	}

	/*
	 * Store the maximum values for top and band of the wall that
	 * are going to be replaced by methods other tiles.
	 */
	protected float MaxTop {
		get;
		set;
	}
	protected float MaxBotton {
		get;
		set;
	}

	//How many stars the loaded map holds
	public int TotalStars {
		get;
		set;
	}

	public float TimeByTile {
		get {
			return totalTiles * 1f;
		}
	}

	//Whether a finish trigger is placed on the last tile of each piece
	public bool CreateFinishTrigger {
		get;
		set;
	}

	public List<string> ListRollingStones {
		get {
			return lstRolingStones;
		}
	}

	//StageLoader Constructor. Here we initializes the variables basically.
	public StageLoader(int mapPieceSize, string skinName, AssetBundleManager abm) {
		this.mapPieceSize = mapPieceSize;
		this.skinName = skinName;

		groundCollider = new GroundTileBehaviour();

		cursorTiles = 0;
		cursorOrnaments = 0;

		lstTiles = new List<string>();
		lstOrnaments = new List<string>();
		lstRolingStones = new List<string>();

		sublstTiles = new List<List<GameObject>>();
		sublstOrnaments = new List<List<GameObject>>();

		lstCoins = new List<string>();
		lstItens = new List<string>();

		SetNames(skinName);

		LoadAssetBundles(abm);
		LoadFromResources();

		ChangeBgTexture();
		ChangeTexture();
		GetWallpapers();

		TotalStars = 0;
		totalTiles = 0;
		MaxTop = 0;
		MaxBotton = 0;
	}

	//Set the texture names for this skin
	private void SetNames(string skinName) {
		railsTex1 = "rails_" + skinName + "_t1";
		railsTex2 = "rails_" + skinName + "_t2";
		holeTex = "rails_" + skinName + "_hl";

		sideInfinity = "bg_ground_"+skinName;
		wall = "bg_scenario_"+skinName;
		wallTop = "bg_scn_"+skinName+"_top";
		wallBottom = "bg_scn_"+skinName+"_bottom";
	}

	//Get for future manipulation the wallpanels of the walls
	private void GetWallpapers() {
		string objName = "RoomWall/RoomWallpaperTop";
		string objName2 = "RoomWall/RoomWallpaperBottom";
		topWallpapers = new List<GameObject>();
		bottonWallpapers = new List<GameObject>();
		for(int i = 0; i < 5; i++) {
			GameObject go = GameObject.Find(objName+i.ToString());
			GameObject go2 = GameObject.Find(objName2+i.ToString());
			topWallpapers.Add(go);
			bottonWallpapers.Add(go2);
		}
	}

	//Multiply a wallpaper, if is Top or Botton, into the direction of the limit
	private void MultiplyWallpaper(Vector3 tilePos) {
		// The last five entries of each list are the most recent row of panels; they are cloned
		// one panel height further along, so the lists grow by five each time a new extreme is
		// reached.
		int start = topWallpapers.Count - 5;
		int start2 = bottonWallpapers.Count - 5;
		int end = topWallpapers.Count;
		int end2 = bottonWallpapers.Count;
		float height = topWallpapers[0].GetComponent<MeshRenderer>().bounds.size.y;

		// MaxTop and MaxBotton start at 0, so only tiles above or below y = 0 extend the wall.
		if(tilePos.y > MaxTop) {
			for(int i = start; i < end; i++) {
				GameObject go = MonoBehaviour.Instantiate(topWallpapers[i]);
				go.transform.position = new Vector3(tilePos.x, tilePos.y - height, tilePos.z);
				topWallpapers.Add(go);
				MaxTop = tilePos.y;
			}
		}
		if(tilePos.y < MaxBotton) {
			for(int i = start2; i < end2; i++) {
				GameObject go = MonoBehaviour.Instantiate(bottonWallpapers[i]);
				go.transform.position = new Vector3(tilePos.x, tilePos.y + height, tilePos.z);
				bottonWallpapers.Add(go);
				MaxBotton = tilePos.y;
			}
		}
	}

	//From the source AssetBundle we get all textures and prefs.
	private void LoadAssetBundles(AssetBundleManager abm) {
		//Get everything from the skin bundle
		string fol = "skin/"+skinName;
		// Shared ornaments from Resources are added to this same dictionary later, so a shared
		// name that also exists in the skin bundle makes Dictionary.Add throw.
		collOrnaments = abm.GetDictionaryByType<GameObject>(fol, "ORN_");
		collTextures = abm.GetDictionaryByType<Texture2D>(fol, string.Empty);
		collItems = abm.GetDictionaryByType<Object>(fol, "prf_");
		collMaps = abm.GetDictionaryByType<TextAsset>(fol, string.Empty);
	}

	/*
	 * Load the tiles, bg and walls prefabs from the resources
	 */
	private void LoadFromResources() {
		//Load tiles
		GameObject[] tiles = Resources.LoadAll<GameObject>("3DModels/Tiles");
		collTiles = new Dictionary<string, Object>();	
		for(int i = 0; i < tiles.Length; i++) {
			collTiles.Add(tiles[i].name, tiles[i]);
		}

		//Load obstacles
		GameObject[] obstacles = Resources.LoadAll<GameObject>("obstacles");
		collObstacles = new Dictionary<string, Object>();	
		for(int i = 0; i < obstacles.Length; i++) {
			collObstacles.Add(obstacles[i].name, obstacles[i]);
		}

		//Load ornaments
		GameObject[] ornaments = Resources.LoadAll<GameObject>("3DModels/SharedOrnaments");
		for(int i = 0; i < ornaments.Length; i++) {
			collOrnaments.Add(ornaments[i].name, ornaments[i]);
		}
	}

	//Generic method to get the prefab or texture asset name
	private string GetSourceName(string enumeratedName, bool cutPrefix) {
		// With cutPrefix, "TILE_Curve_Up_A" gives "Curve_Up": the first and last parts are
		// dropped. Names of three parts or fewer always return the second part, so
		// "TILE_Straight_A" gives "Straight".
		string sourceName = string.Empty;
		int cut = cutPrefix ? 1 : 0;
		string[] nameParts = enumeratedName.Split('_');

		//Cut the first part of the name
		if(nameParts.Length > 3) {
			for(int i = cut; i < nameParts.Length - 1; i++) {
				sourceName = sourceName + nameParts[i] + "_";
			}
			sourceName = sourceName.Substring(0, sourceName.Length - 1);
		} else {
			sourceName = nameParts[1];  //<-Cut _A
		}
		return sourceName;
	}

	//Load one ornament and return the gameobject loaded
	private GameObject LoadOrnament(string[] parts, float nextTileX) {
		string name = parts[0];
		GameObject go = null;
		string cleanName = string.Empty;

		//Cut the _nm
		name = parts[0].Substring(0, parts[0].Length - 2);

		//coordinates
		float x = float.Parse(parts[1], CultureInfo.InvariantCulture);
		float y = float.Parse(parts[2], CultureInfo.InvariantCulture);
		float z = float.Parse(parts[3], CultureInfo.InvariantCulture);

		//If the ornaments will be related to the tiles that are not instantiated yet
		//return and wait for other steps
		if(x > nextTileX)
			return null;

		//Removing the hack to remove _nm only if it is a regular ornament
		if(parts[0].Substring(0,3).ToUpper() == "ORN") {
			cleanName = GetSourceName(parts[0], false);
		}

		if(!string.IsNullOrEmpty(name)) {
			GameObject p = MonoBehaviour.Instantiate(collOrnaments[cleanName]);
			p.transform.position = new Vector3(x,y,z);
			p.transform.rotation = new Quaternion(0,0,0,0);
			if(name.StartsWith("ORN_Cloud_"))
				p.transform.Rotate(new Vector3(0, 180, 0));
			else
				p.transform.Rotate(new Vector3(-90, 180, 0));
			p.name = parts[0];
			go = p;
		}

		return go;
	}

	//Load one tile and return a gameobject loaded
	private GameObject LoadTile(string[] parts, bool last, int lineNum = -1) {
		string name = parts[0];
		GameObject go = null;
		string cleanName = string.Empty;

		/*
		 * Trim the name if is a tile, that does not includes _nm with the dynamics.
		 * "STATION" is here cause this is some code not clean and very hacked.
		 */
		if(parts[0].Contains("STATION")) {
			cleanName = "STATION_FINISH";
		}
		else if(parts[0].Contains("BRIDGE")) {
			cleanName = "BRIDGE_A";
		}
		else {
			cleanName = GetSourceName(parts[0], true);
		}

		//Coordinates
		float x = float.Parse(parts[1], CultureInfo.InvariantCulture);
		float y = float.Parse(parts[2], CultureInfo.InvariantCulture);
		float z = float.Parse(parts[3], CultureInfo.InvariantCulture);

		// The first four characters pick the branch, so every tile name needs at least four
		// characters.
		string elemType = name.Substring(0, 4);
		bool addFillTile = true;
		GameObject p = null;

		//Instantiate and translate
		if(!string.IsNullOrEmpty(name) && !cleanName.Contains("Stone")) {
			switch(elemType) {
				//Instanitate items and obstacles
				case "OBST":
				cleanName = "prf_" + cleanName;
				p = MonoBehaviour.Instantiate(collObstacles[cleanName]) as GameObject;
				p.name = parts[0];
				addFillTile = false;
				break;
				//Tiles are only TILE, TURNING and BRIDGE yet
				default:
				p = MonoBehaviour.Instantiate(collTiles[cleanName]) as GameObject;
				// Only non-obstacle tiles are counted, which feeds TimeByTile.
				totalTiles++;
				break;
			}
			if(p != null) {
				p.transform.position = new Vector3(x,y,z);
				p.transform.rotation = new Quaternion(0,0,0,0);
				p.transform.Rotate(new Vector3(-90, 180, 0));
				p.name = parts[0];
				//Fill a ground object behind all rail tiles
				if(!name.Contains("BRIDGE") && addFillTile) {
					GameObject fillTile = MonoBehaviour.Instantiate(collTiles["FILLER"]) as GameObject;
					fillTile.transform.position = new Vector3(x,y,z);
					fillTile.transform.rotation = new Quaternion(0,0,0,0);
					fillTile.transform.Rotate(new Vector3(-90, 180, 0));
					fillTile.name = "filler_"+parts[0];
					fillTile.transform.parent = p.transform;
				}
				//Instantiate the fin trigger at the last tile of the bumb
				if(last && CreateFinishTrigger && !parts[0].Contains("STATION")) {
					GameObject finalTileTrigger = GameObject.CreatePrimitive(PrimitiveType.Cube);
					// A tall, wide box so the train hits it whatever its height on the tile.
					Vector3 scls = new Vector3(10, 180, 20);
					finalTileTrigger.transform.localScale = scls;
					finalTileTrigger.transform.position = (p.transform.position);
					finalTileTrigger.AddComponent<MapEvtController>();
					finalTileTrigger.name = "finTrg_"+p.name;
					finalTileTrigger.GetComponent<BoxCollider>().isTrigger = true;
					finalTileTrigger.transform.parent = p.transform;
				}
				//Instantiate the end stage trigger at the final station
				if(parts[0].Contains("STATION") && x > 90) {
					GameObject endStageTrigger = GameObject.CreatePrimitive(PrimitiveType.Cube);
					Vector3 scls = new Vector3(10, 180, 20);
					endStageTrigger.transform.localScale = scls;
					endStageTrigger.transform.position = (p.transform.position);
					endStageTrigger.AddComponent<MapEvtController>();
					endStageTrigger.name = "endStg_"+p.name;
					endStageTrigger.GetComponent<BoxCollider>().isTrigger = true;
					endStageTrigger.transform.parent = p.transform;
				}
				groundCollider.CreateColliders(p);
				go = p;
			}
		}
		return go;
	}

	//Instantiate a coin in the coordinates
	private GameObject LoadCoin(string instr) {
		string[] parts = instr.Split(';');
		GameObject go = null;

		if(parts[0].Contains("COIN")) {
			go = MonoBehaviour.Instantiate(collItems["prf_Coin_A"]) as GameObject;
			float x = float.Parse(parts[1], CultureInfo.InvariantCulture);
			float y = float.Parse(parts[2], CultureInfo.InvariantCulture);
			float z = float.Parse(parts[3], CultureInfo.InvariantCulture);
			go.transform.position = new Vector3(x, y, z);
		}
		else {
			//Cut _A
			string cleanName = string.Empty;
			string[] parteDividida = parts[0].Split('_');
			if(parteDividida.Length > 3) {
				for(int i = 1; i < parteDividida.Length - 1; i++) {
					cleanName = cleanName + parteDividida[i] +"_";
				}
				cleanName = cleanName.Substring(0, cleanName.Length-1);
			} else {
				cleanName = parteDividida[1];
			}

			string prefabName = "prf_"+cleanName;
			//Fix the mailbag figure bug
			if(prefabName == "prf_mailbag") prefabName = "prf_MailBag";

			go = MonoBehaviour.Instantiate(collItems[prefabName]) as GameObject;
			float x = float.Parse(parts[1], CultureInfo.InvariantCulture);
			float y = float.Parse(parts[2], CultureInfo.InvariantCulture);
			float z = float.Parse(parts[3], CultureInfo.InvariantCulture);
			go.transform.position = new Vector3(x, y, z);
		}
		return go;
	}

	//Load the map string map file from bundle assets
	public void Load(string mapText) {
		int it = 0;
		TextAsset map = collMaps[mapText];
		MemoryStream memStr = new MemoryStream(map.bytes);
		// The first line of the map is a header and is skipped.
		using(StreamReader read = new StreamReader(memStr))
		{
			while(read.Peek() >= 0)
			{
				string line = read.ReadLine();
				if(it > 0) {
					ProccessRead(line);
				}
				it++;
			}
		}
	}

	//Load the map string map file. (Debug the project)
	public void LoadExternal(string filePath) {
		int it = 0;
		using(StreamReader read = new StreamReader(filePath))
		{
			while(read.Peek() >= 0)
			{
				string line = read.ReadLine();
				if(it > 0) {
					ProccessRead(line);
				}
				it++;
			}
		}
	}

	//Proccess the line stored and separates the tiles from the ornaments.
	private void ProccessRead(string line) {
		// Lines of one character or less are ignored; other lines need a name of at least four
		// characters.
		if(!string.IsNullOrEmpty(line) && line.Length > 1) {
			string[] parts = line.Split(';');
			string elemType = parts[0].Substring(0,4);

			switch(elemType) {
				case "ORN_":
				lstOrnaments.Add(line);
				break;
				case "COIN":
				lstCoins.Add(line);
				break;
				case "ITEM":
				lstItens.Add(line);
				// Stars are counted while parsing so TotalStars is known before anything is built.
				if(line.Contains("Star_A")) {
					TotalStars++;
				}
				break;
				//Obstacle are added to the list of tiles cause it had _nm inside the array
				case "OBST":
				if(parts[0].Contains("DYNA")) {
					lstRolingStones.Add(line);
				} else {
					lstTiles.Add(line);
				}
				break;
				default:
				lstTiles.Add(line);
				break;
			}
		}
	}

	//Construct the game objects
	public void Construct(WriteDelegate writeMethod) {
		//Load the first step objects of the map in the demanded quantity
		if(sublstTiles.Count < 3) {
			sublstTiles.Add(new List<GameObject>());
		}
		else {
			sublstTiles[2] = new List<GameObject>();
		}

		if(sublstOrnaments.Count < 3) {
			sublstOrnaments.Add(new List<GameObject>());
		}
		else {
			sublstOrnaments[2] = new List<GameObject>();
		}
		int iterConstructStr = 0;

		//Instantiate tiles while is not complete or end of the list
		while(cursorTiles < lstTiles.Count && iterConstructStr < mapPieceSize) {
			//Load tiles
			string[] rail = lstTiles[cursorTiles].Split(';');
			if(rail[0].Substring(0,4) == "TILE") {
				iterConstructStr++;
			}
			cursorTiles++;
			// The tile that fills the quota is flagged as last, so it gets the finish trigger.
			GameObject tileGO = LoadTile(rail, (iterConstructStr == mapPieceSize), iterConstructStr);
			sublstTiles[sublstTiles.Count - 1].Add(tileGO);

			//Load ornaments if is near the next tile
			if(cursorTiles < (lstTiles.Count - 1)) {
				// Ornaments are loaded up to the x of the tile after the next one, so scenery
				// appears slightly ahead of the rails.
				string[] nextRail = lstTiles[cursorTiles + 1].Split(';');
				bool forceExecute = true;
				//Load ornaments according to the next tile position
				if(lstOrnaments.Count > 0 && cursorOrnaments < lstOrnaments.Count) {
					while(forceExecute) {
						string[] parts = lstOrnaments[cursorOrnaments].Split(';');
						GameObject go = LoadOrnament(parts, float.Parse(nextRail[1], CultureInfo.InvariantCulture));
						if(go != null) {
							sublstOrnaments[sublstOrnaments.Count - 1].Add(go);
							forceExecute = cursorOrnaments < (lstOrnaments.Count - 1);
							cursorOrnaments++;
						} else {
							forceExecute = false;
						}
					}
				}
			}
		}
	}

	//Put all the coins and other extra items into the level
	public void CreateItems() {
		// Coins and items share LoadCoin, which picks the prefab by name.
		foreach(string s in lstCoins) {
			LoadCoin(s);
		}
		foreach(string s in lstItens) {
			LoadCoin(s);
		}
	}

	//Destroy a part of the map and 'rewind' the next portion to be instantiated
	public void DestroyAndTranspose() {
		for(int s1 = 0; s1 < sublstTiles[0].Count; s1++) {
			// Stations are never destroyed, so they stay in the scene after their piece is
			// dropped.
			if(sublstTiles[0][s1] != null && !sublstTiles[0][s1].name.Contains("STATION"))
				GameObject.Destroy(sublstTiles[0][s1]);
		}
		// After the shift, slot 2 is null until Construct fills it again.
		sublstTiles[0] = sublstTiles[1];
		sublstTiles[1] = sublstTiles[2];
		sublstTiles[2] = null;

		for(int s2 = 0; s2 < sublstOrnaments[0].Count; s2++) {
			if(sublstOrnaments[0][s2] != null)
				GameObject.Destroy(sublstOrnaments[0][s2]);
		}
		sublstOrnaments[0] = sublstOrnaments[1];
		sublstOrnaments[1] = sublstOrnaments[2];
		sublstOrnaments[2] = null;
	}

	//Code related to replace the materials for each skin on each tile
	private void ChangeTexture() {
		Renderer r = null;
		Material[] mats;
		// This changes the shared materials of the prefabs, so every instance of the tile,
		// including later ones, uses the skin textures.
		foreach(KeyValuePair<string, Object> kvp in collTiles) {
			for(int i = 0; i < ((GameObject)kvp.Value).transform.childCount; i++) {
				// Only the last child whose name starts with "MESH" is used; r keeps its value
				// into the next prefab if that prefab has no such child.
				if(((GameObject)kvp.Value).transform.GetChild(i).name.StartsWith("MESH")) {
					r = ((GameObject)kvp.Value).transform.GetChild(i).GetComponent<Renderer>();
				}
			}
			if(r != null) {
				mats = r.sharedMaterials;
				for(int i = 0; i < mats.Length; i++) {
					//Check to see what material is on the index
					if(mats[i].name.Contains("_t1")) {
						mats[i].SetTexture("_MainTex", collTextures[railsTex1]);
					}
					if(mats[i].name.Contains("_t2")) {
						mats[i].SetTexture("_MainTex", collTextures[railsTex2]);
					}
					if(mats[i].name.Contains("_hl")) {
						mats[i].SetTexture("_MainTex", collTextures[holeTex]);
					}
					if(mats[i].name.Contains("general_bg")) {
						mats[i].SetTexture("_MainTex", collTextures[sideInfinity]);
					}
				}
			}
		}
	}

	//Code related to replace the materials for each skin on the background wallpapers
	private void ChangeBgTexture() {
		Renderer r = null;
		Material mat;
		//Get all objects, and separate the paper in two parts, the top and the botton of the wall
		GameObject roomWall = GameObject.Find("RoomWall");
		for(int i = 0; i < roomWall.transform.childCount; i++) {
			Transform tr = roomWall.transform.GetChild(i);
			r = tr.GetComponent<Renderer>();
			//Rip the number out of the string
			string nm = tr.name.Substring(0, tr.name.Length - 1);

			//Get the material and change
			mat = r.materials[0];
			switch(nm) {
				case "RoomWallpaper":
				mat.SetTexture("_MainTex", collTextures[wall]);
				break;
				case "RoomWallpaperTop":
				mat.SetTexture("_MainTex", collTextures[wallTop]);
				break;
				case "RoomWallpaperBottom":
				mat.SetTexture("_MainTex", collTextures[wallBottom]);
				break;
			}
		}
	}
}
