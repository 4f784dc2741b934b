/*
 * Base class for the menu screens. It keeps the shared prefab array, the name map, the canvas and
 * the navigation callback. It builds a screen's controls from an XML layout resource, scales them
 * to the screen width and destroys them on unload. Subclasses override Load to call
 * SetItemsOnScreen and then wire the controls by their position in activeItems, which follows the
 * order of the selected XML nodes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using UnityEngine.UI;
using System.Linq;
using System.Globalization;
using Object = UnityEngine.Object;

public abstract class OptionsAbstract  {

	public delegate void CheckToggle(bool opt);
	public delegate void LoadMethod( string title );

	protected Object[] guiAssets;
	protected Dictionary<string, int> guiNames;
	protected Canvas appCanvas;
	
	protected List<GUIProps> guiProps;
	/// <summary>
	/// The objects this screen has instantiated, in guiProps order; subclasses index into it.
	/// </summary>
	protected List<GameObject> activeItems;

	public LoadMethod loadMethod;

	protected AppHolderData appholderdata;
	protected AudioHolder audioholder;
	protected AudioSource screenAudio;
	
	private XmlDocument xmldoc;

	/// <summary>
	/// The array and the dictionary are reference types, so every screen stores the same instances
	/// even though they are kept in fields.
	/// </summary>
	public OptionsAbstract(ref Object[] guiAssets, ref Dictionary<string, int> guiNames, Canvas appCanvas, LoadMethod loadmethod){
		this.guiNames = guiNames;
		this.guiAssets = guiAssets;
		this.appCanvas = appCanvas;
		activeItems = new List<GameObject>();
		loadMethod = loadmethod;

		// Player prefs are read again each time a screen is built.
		appholderdata = AppHolderData.TryGet();
		appholderdata.LoadPlayerPrefs();

		// Needs a "ScreenBackground" object that has both AudioHolder and AudioSource. Every
		// constructor sets the same click clip on that shared source.
		audioholder = GameObject.Find("ScreenBackground").GetComponent<AudioHolder>();
		
		screenAudio = GameObject.Find("ScreenBackground").GetComponent<AudioSource>();
		screenAudio.clip = Resources.Load<AudioClip>("Sounds/MenuItem1");
		audioholder.AddExternal(screenAudio, string.Empty);

		screenshots = new Dictionary<string, Texture2D>();
	}

	public bool Loading { get; set; }
	public string LoadMessage{ get; set; }
	public GameObject LoadMessageObject{ get; set; }
	public Dictionary<string, Texture2D> screenshots { get; set; }

	/// <summary>
	/// Loads the text asset from Resources, selects nodes with xpathexpr and instantiates each
	/// prefab by name; a prefabName missing from guiNames throws KeyNotFoundException. Position and
	/// size are set after parenting, so they apply in canvas space.
	/// </summary>
	public virtual void SetItemsOnScreen(string xmlfilename, string xpathexpr){
		TextAsset textAsset = Resources.Load(xmlfilename) as TextAsset;
		xmldoc = new XmlDocument();
		xmldoc.LoadXml(textAsset.ToString());
		guiProps = new List<GUIProps>();
		
		// retrieve the objects being shown on the screen
		guiProps.AddRange( LoadFromXML( xmldoc, xpathexpr ) );

		// create the GUI objects with their text
		foreach (GUIProps details in guiProps) {
			int indexAssetsName = guiNames[details.prefabName];
			
			GameObject obj = Object.Instantiate(guiAssets[indexAssetsName]) as GameObject;
			RectTransform comp = obj.GetComponent<RectTransform>();
			comp.SetParent(appCanvas.transform);

			comp.anchoredPosition3D = details.position;
			comp.sizeDelta = details.size; 
			obj.name = details.instanceName ;
			
			// An empty imageFile means the XML node had no imageFileName.
			if ( details.imageFile != string.Empty ){
				RawImage imag = obj.GetComponent<RawImage>();
				imag.texture = Resources.Load(details.imageFile) as Texture2D;
			}
				
			// Index 0: every Text in the object and its children gets the first text string.
			SetTexts(obj, details.texts, 0 );
			
			AddAspectRatio( obj );
			// now add aspect ratio in child objects
			for (int childObj=0; childObj<obj.transform.childCount; ++childObj ){
				AddAspectRatio( obj.transform.GetChild(childObj).gameObject );
			}
			
			activeItems.Add( obj );
		}
	}

	public virtual void UnloadScreen(){
		// delete previous objects
		for(int i=activeItems.Count-1; i>=0; i--){
			Object.Destroy(activeItems[i]);
			activeItems.RemoveAt(i);
		}
	}
	
	/*** loads all objects from guiprops.xml */
	protected List<GUIProps> LoadFromXML(XmlDocument xmlfile, string xpathexpr){
		List<GUIProps> guiProps = new List<GUIProps>();
		XmlNodeList nodes = xmlfile.DocumentElement.SelectNodes( xpathexpr );
		
		foreach (XmlElement obj in nodes){
			GUIProps gprop = new GUIProps();

			// The numbers in the XML use a dot, whatever the device's culture.
			float x = float.Parse(obj.SelectSingleNode("x").InnerText, CultureInfo.InvariantCulture );
			float y = float.Parse(obj.SelectSingleNode("y").InnerText, CultureInfo.InvariantCulture );
			float w = float.Parse(obj.SelectSingleNode("w").InnerText, CultureInfo.InvariantCulture );
			float h = float.Parse(obj.SelectSingleNode("h").InnerText, CultureInfo.InvariantCulture );
			
			// the PNG node can either exist or not
			XmlNode nodeImageFile = obj.SelectSingleNode("imageFileName");
			string imagename = string.Empty;
			if (nodeImageFile!=null){
				imagename = nodeImageFile.InnerText;
			}
				
			XmlNodeList txt = obj.SelectNodes("text");
			
			gprop.prefabName = obj.Attributes["prefabName"].Value;
			gprop.instanceName = obj.Attributes["name"].Value;
			Vector3 position = new Vector3( x, y, -1f);
			Vector2 size = new Vector2( w, h );
			gprop.position = position;
			gprop.size = size;
			gprop.imageFile = imagename;
			
			// loop on all texts (if any)
			foreach( XmlNode node in txt ){
				// A literal backslash-n in the XML text becomes a real line break.
				gprop.texts.Add(node.InnerText.Replace("\\n", "\n"));
			}

			if (!guiProps.Contains(gprop)){
				guiProps.Add (gprop);
			}
		}
		return guiProps;
	}

	// add screen aspect ratio
	protected void AddAspectRatio( GameObject obj ){
		
		// Scales against a 1280-pixel-wide layout. With Screen.width 1920 the factor is 1.5, so a
		// 100x40 control becomes 150x60 and a font size of 20 becomes 30 (truncated to an int).
		float factor = (float)Screen.width / 1280;

			RectTransform rect = obj.GetComponent<RectTransform>();
			rect.sizeDelta = rect.sizeDelta * factor;

			// Objects parented directly to the canvas keep their XML position. A child's position
			// is an offset inside its scaled parent, so it is scaled too.
			if (obj.transform.parent != appCanvas.transform){
				rect.anchoredPosition = rect.anchoredPosition * factor; 
			}

			Text txt = obj.GetComponent<Text>();
			if (txt!=null){
				txt.fontSize = (int)(txt.fontSize * factor);
				txt.lineSpacing = txt.lineSpacing * factor;
			}
			Toggle togg = obj.GetComponent<Toggle>();
			if (togg!=null){
				// Toggle prefabs need a Background/Checkmark child. GameObject.Find matches by
				// name, so the first object in the scene with that path is used.
				RectTransform checkmark = GameObject.Find( obj.name + "/Background/Checkmark" ).GetComponent<RectTransform>();
				checkmark.anchoredPosition = checkmark.anchoredPosition * factor;
				checkmark.sizeDelta = checkmark.sizeDelta * factor;
			}

	}

	public virtual void Load(){}

	/// <summary>
	/// Writes the same string to every Text under obj; index must be less than text.Count.
	/// </summary>
	public void SetTexts(GameObject obj, List<string> text, int index){
		if (text!=null && text.Count>0 ){
			Text[] txt = obj.transform.GetComponentsInChildren<Text>();
			if (txt.Length > 0) {
				for (int i=0; i<txt.Length; ++i){
					txt[i].text = text[index];
				}
			}
		}		
	}

	protected void TakeVisible(string objHier, bool visible){
		GameObject goObject = GameObject.Find( objHier );
		RawImage image = goObject.GetComponent<RawImage>();
		// Alpha 0 hides the image but leaves the object active and tinted white.
		float opacity = visible ? 1.0f : 0.0f;
		image.color = new Color(1f, 1f, 1f, opacity);
	}

	/// <summary>
	/// Looks the texture up by exact key, then by the lowercased key, then as a Resources path. The
	/// image gets null if none of these match.
	/// </summary>
	protected void ChangeSubImage(string objHier, string newImage){
		GameObject goObject = GameObject.Find( objHier );
		RawImage image = goObject.GetComponent<RawImage>();
		
		Texture2D texImage = null;
		screenshots.TryGetValue(newImage, out texImage);
		if (texImage == null){
			screenshots.TryGetValue(newImage.ToLower(), out texImage);
		}
		if (texImage == null){
			texImage = Resources.Load<Texture2D>( newImage );
		}
		
		image.texture = texImage;
	}

	protected void ChangeText(string objHier, string newText){
		GameObject goObject = GameObject.Find( objHier );
		Text text = goObject.GetComponent<Text>();
		text.text = newText;
	}

}
