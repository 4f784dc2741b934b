/*
 * Keeps a name-keyed table of AudioSource components on its own GameObject and plays them by name.
 * Playback is allowed only while AudioOn is set in the AppHolderData on the "GameController"
 * object. Start must run first: it creates the table, reads that data, applies the saved volume
 * and prepares a separate source for the "MenuItem1" click. OrganizeAudios then fills the table
 * from an AssetBundleManager, fixed Resources folders and the current skin's folder. The BGM
 * methods work through BGMName.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioHolder : MonoBehaviour {

	private AudioListener listener;
	private Dictionary<string, AudioSource> dicAudios;
	private AudioSource bgm;
	private AppHolderData appHlData;
	private AudioSource menuTouch;

	public string BGMName { get; set; }

	public string SkinName { get; set; }

	/// <summary>
	/// This is Unity's global listener volume, so it affects all audio, not just this holder.
	/// </summary>
	public float Volume {
		get {
			return AudioListener.volume;
		} set {
			AudioListener.volume = value;
		}
	}
	
	public bool Active {
		get {
			return appHlData.AudioOn;
		}
	}
	// Use this for initialization
	void Start () {
		listener = this.gameObject.GetComponent<AudioListener>();
		dicAudios = new Dictionary<string, AudioSource>();
		GameObject glObj = GameObject.FindGameObjectWithTag ("GameController");
		appHlData = glObj.GetComponent<AppHolderData> ();
		Volume = appHlData.AudioVolume;
		menuTouch = this.gameObject.AddComponent<AudioSource> ();
		menuTouch.clip = Resources.Load<AudioClip> ("Sounds/MenuItem1");
	}

	void Update () {
		
	}
	/// <summary>
	/// Replaces the table, but AudioSource components added earlier stay on the object. Bundle
	/// clips come before Resources clips, and for any name the first clip kept wins.
	/// </summary>
	public void OrganizeAudios(AssetBundleManager abm)
	{
		List<AudioClip> lAudios = abm.LoadByType<AudioClip> ();
		dicAudios = new Dictionary<string, AudioSource> ();
		List<AudioClip> resourcesAudios = LoadResources ();
		foreach (AudioClip clip in resourcesAudios)
		{
			lAudios.Add (clip);
		}
		
		for (int k = 0; k < lAudios.Count; k++) {
			if (!dicAudios.ContainsKey (lAudios [k].name)) {
				AudioSource as_aux = this.gameObject.AddComponent<AudioSource> ();
				as_aux.playOnAwake = false;
				as_aux.clip = lAudios [k];
				as_aux.name = lAudios [k].name;
				dicAudios.Add (as_aux.name, as_aux);
			}
		}
	}
	
	/// <summary>
	/// The key is the clip name when there is one and the name argument otherwise. A key already in
	/// the table leaves the new source out.
	/// </summary>
	public void AddExternal(AudioSource external, string name = "")
	{
		string key = string.Empty;
		if (external != null && external.clip != null) {
			key = external.clip.name;
		}
		else {
			key = name;
		}
		
		if (dicAudios == null) {
			dicAudios = new Dictionary<string, AudioSource>();
		}
		
		if (!dicAudios.ContainsKey(key))
		{
			external.playOnAwake = false;
			dicAudios.Add (key, external);
		}
	}

	public void Play(string audioName)
	{
		if (this.Active) {
			// "MenuItem1" always goes to the dedicated menuTouch source, whether or not the table
			// holds that name.
			if (audioName == "MenuItem1"){
				menuTouch.Play();
			} else if(dicAudios.ContainsKey (audioName)) {
				dicAudios [audioName].Play();
			}
		}
	}

	/// <summary>
	/// Unlike Play, this assumes the name is present; an unknown name throws KeyNotFoundException.
	/// Stop and PlayStopBGM rely on it too.
	/// </summary>
	public bool IsPlaying(string audioName)
	{
		return dicAudios [audioName].isPlaying;
	}

	public void Stop(string audioName)
	{
		if(IsPlaying(audioName)) {
			dicAudios [audioName].Stop();
		}
	}

	public void ChangeClip(AudioClip clip, string key)
	{
		dicAudios [key].clip = clip;
	}

	/// <summary>
	/// Uses Add, so a clip name already in the table throws ArgumentException. It needs the table
	/// that Start creates.
	/// </summary>
	public void LoadFromDirectory(string directoryName)
	{
		AudioClip[] lAudios = Resources.LoadAll<AudioClip>(directoryName);
		foreach(AudioClip ac in lAudios)
		{
			AudioSource as_aux = this.gameObject.AddComponent<AudioSource>();
			as_aux.playOnAwake = false;
			as_aux.name = "as_"+ac.name;
			as_aux.clip = ac;
			dicAudios.Add(ac.name, as_aux);
		}
	}

	/// <summary>
	/// Sets looping on every source on this object whose clip name matches, including several
	/// sources if more than one matches.
	/// </summary>
	public void LoadBGM(string bgmName)
	{
		AudioSource[] sources = gameObject.GetComponents<AudioSource> ();

		for(int k = 0; k < sources.Length; k++) {
			if(sources[k].clip.name == bgmName) {
				sources [k].playOnAwake = false;
				sources [k].loop = true;
			}
		}
	}

	public void PlayStopBGM(bool command)
	{
		// true starts BGMName only when it is not already playing, and Play still checks Active.
		if (command) {
			if (!IsPlaying(BGMName))
				Play(BGMName);
		}
		else {
			if(IsPlaying(BGMName))
				Stop (BGMName);
		}
	}

	private void Join(ref List<AudioClip> list, ref AudioClip[] source)
	{
		foreach(AudioClip ac in source) {
			list.Add (ac);
		}
	}

	private List<AudioClip> LoadResources()
	{
		List<AudioClip> rS = new List<AudioClip> ();
		AudioClip[] lAudios = Resources.LoadAll<AudioClip>("Sounds");
		AudioClip[] starAudios = Resources.LoadAll<AudioClip>("items/Star_A");
		AudioClip[] fuelAudios = Resources.LoadAll<AudioClip>("items/Charcoal");
		AudioClip[] missionAudios = Resources.LoadAll<AudioClip>("items/mailbag");
		AudioClip[] coinAudios = Resources.LoadAll<AudioClip>("items/Coin_A");
		AudioClip[] cowAudios = Resources.LoadAll<AudioClip>("obstacles/cow");
		
		Join(ref rS, ref lAudios);
		Join(ref rS, ref starAudios);
		Join(ref rS, ref fuelAudios);
		Join(ref rS, ref missionAudios);
		Join(ref rS, ref coinAudios);
		Join(ref rS, ref cowAudios);
		
		// With the default skin this loads "skin/country".
		if(!string.IsNullOrEmpty(appHlData.SelectedMapSkin)) {
			AudioClip[] skinFolder = Resources.LoadAll<AudioClip>("skin/" + appHlData.SelectedMapSkin);
			Join(ref rS, ref skinFolder);	
		}
		
		return rS;
	}
}
