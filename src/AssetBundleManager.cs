using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class AssetBundleManager {
	private AssetBundle loadedBundle;
	private string fromResources;
	
	private List<GameObject> loadedGameObjects;
	private List<UnityEngine.Object> loadedObjects;
	
	public AssetBundleManager() {
		this.loadedObjects = new List<UnityEngine.Object>();
		this.fromResources = String.Empty;
	}
	
	public AssetBundle LoadedBundle{
		get {
			return loadedBundle;
		}
	}
	
	public List<string> BundleItemsList(string dirName)
	{
		List<string> itemsList = new List<string> ();
		string strPath = String.Empty;
#if UNITY_IOS
		strPath = Application.persistentDataPath;
		if(strPath[strPath.Length -1] != '/') strPath += "/";
#endif
#if UNITY_ANDROID
		strPath = Application.persistentDataPath;
		if(strPath[strPath.Length -1] != '/') strPath += "/";
#endif
		if(Directory.Exists(strPath + dirName)) {
			string[] files = Directory.GetFiles(strPath + dirName);
			for(int i = 0; i < files.Length; i++) {
				string[] folderNames;
				if(files[i].Contains("\\"))
					folderNames = files[i].Split(new char[] {'\\'});
				else
					folderNames = files[i].Split(new char[] {'/'});

				if(!folderNames[folderNames.Length - 1].Contains(".meta")) {
					itemsList.Add(folderNames[folderNames.Length - 1]);
				}
			}
		}		
		return itemsList;
	}

	public void Load(string bundleName) {
		if(File.Exists(Application.persistentDataPath + "/" + bundleName)) {
			loadedBundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/" + bundleName);
		}
		if(loadedBundle == null) {
			fromResources = bundleName;
		}
	}
	
	public void LoadAllFromBundle() {
		List<UnityEngine.Object> loadedFromBundle = new List<UnityEngine.Object>();
		UnityEngine.Object[] loadedItems = null;
		if(loadedBundle) {
			loadedItems = loadedBundle.LoadAllAssets();
		} else {
			loadedItems = Resources.LoadAll(fromResources);
		}
		foreach(UnityEngine.Object lItem in loadedItems) {
			loadedFromBundle.Add(lItem);
		}
		this.loadedObjects.AddRange (loadedFromBundle);
		if(loadedBundle != null) {
			loadedBundle.Unload (false);
		}
	}
	
	public List<T> LoadByType<T>(string familyPrefix = "") where T : UnityEngine.Object {
		List<T> loadedTypedObjects = new List<T> ();
		if (!ReferenceEquals (loadedBundle, null)) {
			foreach (UnityEngine.Object item in loadedObjects) {
				if (item is T) {
					if (familyPrefix.Length >=	item.name.Length) {
						continue;
					}
					if (familyPrefix != String.Empty && item.name.Substring (0, familyPrefix.Length).ToLower () != familyPrefix.ToLower ()) {
						continue;
					}
					loadedTypedObjects.Add ((T)item);
				}
			}
		} else {
			UnityEngine.Object[] loadedItems = Resources.LoadAll (fromResources);
			foreach (UnityEngine.Object item in loadedItems) {
				if (item is T) {
					if (familyPrefix.Length >=	item.name.Length) {
						continue;
					}
					if (familyPrefix != String.Empty && item.name.Substring (0, familyPrefix.Length).ToLower () != familyPrefix.ToLower ()) {
						continue;
					}
					loadedTypedObjects.Add ((T)item);
				}
			}
		}
		return loadedTypedObjects;
	}
	
	public Dictionary<string, T> GetDictionaryByType<T>(string assetGroup, string familyPrefix = "") where T: UnityEngine.Object {
		Dictionary<string, T> loadedTypedObjects = new Dictionary<string, T> ();
		if (loadedObjects.Count > 0) {
			foreach (UnityEngine.Object item in loadedObjects) {
				if (item is T) {
					if (familyPrefix.Length >=	item.name.Length) {
						continue;
					}
					if (familyPrefix != String.Empty && item.name.Substring (0, familyPrefix.Length).ToLower () != familyPrefix.ToLower ()) {
						continue;
					}
					loadedTypedObjects.Add (item.name, (T)item);
				}
			}
		} else {
			UnityEngine.Object[] loadedItems = Resources.LoadAll (assetGroup);
			foreach (UnityEngine.Object item in loadedItems) {
				if (item is T) {
					if (familyPrefix.Length >=	item.name.Length) {
						continue;
					}
					if (familyPrefix != String.Empty && item.name.Substring (0, familyPrefix.Length).ToLower () != familyPrefix.ToLower ()) {
						continue;
					}
					loadedTypedObjects.Add (item.name, (T)item);
				}
			}
		}
		return loadedTypedObjects;
	}
	
	public void Clear() {
		if(loadedBundle != null) {
			loadedBundle.Unload (true);
		}
		if(loadedObjects != null) {
			loadedObjects.Clear ();
		}
		loadedBundle = null;
	}
	
	public Dictionary<string, Texture2D> GetScreenshots(string bundleDir) {
		
		Dictionary<string, Texture2D> screenshots = new Dictionary<string, Texture2D> ();
		
		List<string> folderNames = this.BundleItemsList (bundleDir);
		
		List<string> linksToLoad = new List<string> ();
		
		linksToLoad.Add ("country");
		linksToLoad.Add ("ice");
		linksToLoad.Add ("desert");
		foreach (string folder in folderNames)
		{
			if (!linksToLoad.Contains (folder)) {
				linksToLoad.Add (folder);
			}
		}
		
		foreach(string folder in linksToLoad)
		{
			this.Load(bundleDir + "/" + folder);
			this.LoadAllFromBundle();
			
			foreach(UnityEngine.Object item in this.loadedObjects)
			{
				if(item is Texture2D && item.name.ToLower ().Contains ("thumb"))
				{
					Texture2D aux = UnityEngine.Object.Instantiate (item) as Texture2D;
					aux.name = aux.name.Replace ("(Clone)", String.Empty);
					screenshots.Add (aux.name, aux);
				}
			}
			this.Clear();
		}
		
		return screenshots;
	}
}
