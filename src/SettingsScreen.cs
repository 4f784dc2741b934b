/*
 * Settings screen. It lays out controls from the current language's gui XML and then wires the
 * back button, three language toggles in a ToggleGroup, the audio toggle and the volume slider by
 * their fixed positions in activeItems. Changes are written to AppHolderData and saved to player
 * prefs when GoToScreen leaves.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Linq;
using Object = UnityEngine.Object;

public class SettingsScreen : OptionsAbstract {

	private Text audioStatusText;
	private List<Toggle> lstToggles;
	private Toggle toggAudio;

	private ToggleGroup togGroup;
	
	public SettingsScreen(ref Object[] guiAssets, ref Dictionary<string, int> guiNames, Canvas appCanvas, LoadMethod loadmethod) : base(ref guiAssets, ref guiNames, appCanvas, loadmethod) {
		lstToggles = new List<Toggle>();
	}
	
	public override void Load(){
		// Reuses the canvas's ToggleGroup so repeated loads do not add another one.
		togGroup = appCanvas.gameObject.GetComponent<ToggleGroup>();
		if (togGroup == null){
			togGroup = appCanvas.gameObject.AddComponent<ToggleGroup>();
		}
		
		// The resource path is built from languageName, for example "Txt/guiEnglish" when it is
		// "English". The Settings nodes and the Shared controls are selected together.
		base.SetItemsOnScreen( "Txt/gui"+appholderdata.languageName, "screen[@name='Settings']/control | screen[@name='Settings']/screenTitle | screen[@name='Settings']/optionTitle | screen[@name='Shared']/control");

		int indexAssetsName = guiNames["prf_button_back"];
		// Indices 0, 2, 4, 5, 6, 8 and 10 assume the XML node order, so reordering the XML breaks
		// this wiring.
		Button btnBack = activeItems[0].GetComponent<Button>();
		btnBack.onClick.AddListener(() => {this.GoToScreen("Main");});

		Toggle togEnglish = activeItems[4].GetComponent<Toggle>();
		togEnglish.group = togGroup;
		togEnglish.isOn = false;
		Toggle togPortuguese = activeItems[5].GetComponent<Toggle>();
		togPortuguese.group = togGroup;
		togPortuguese.isOn = false;
		Toggle togSpanish = activeItems[6].GetComponent<Toggle>();
		togSpanish.group = togGroup;
		togSpanish.isOn = false;

		toggAudio = activeItems[8].GetComponent<Toggle>();

		// Only a change to true acts; the toggle group turns the other language toggles off.
		// Because the listeners are already attached, the switch below re-applies the saved
		// language.
		togEnglish.onValueChanged.AddListener((bool b) => {if (b) this.ClickLanguage("English", "ENG");});
		togPortuguese.onValueChanged.AddListener((bool b) => {if (b) this.ClickLanguage("Portuguese", "POR");});
		togSpanish.onValueChanged.AddListener((bool b) => {if (b) this.ClickLanguage("Spanish", "ESP");});
		switch (appholderdata.Language)
		{
		case "ENG": togEnglish.isOn = true; break;
		case "POR": togPortuguese.isOn = true; break;
		case "ESP": togSpanish.isOn = true; break;
		}

		// Set before its listener is added, so ClickAudio is not triggered here; the call at the
		// end updates the label.
		toggAudio.isOn = appholderdata.AudioOn;
		
		toggAudio.onValueChanged.AddListener((bool b) => {this.ClickAudio(b);});
		
		Slider slid = activeItems[10].GetComponent<Slider>();
		slid.value = appholderdata.AudioVolume;
		// The slider writes its value straight into AudioVolume.
		slid.onValueChanged.AddListener((float b) => {appholderdata.AudioVolume = slid.value;});
		
		// Makes item 2 the first sibling, so it is drawn behind the others.
		activeItems[2].transform.SetAsFirstSibling();
		
		// to update audio status label
		ClickAudio(appholderdata.AudioOn);
	}
	
	/// <summary>
	/// Saves prefs and unloads before calling the loader. The loader unloads the current screen
	/// again and finds activeItems already empty.
	/// </summary>
	public void GoToScreen(string screenName){
		audioholder.Play("MenuItem1");
		appholderdata.SavePlayerPrefs();
		UnloadScreen();
		loadMethod(screenName);
	}
	
	/// <summary>
	/// Only stores the choice; the new language's text file is used the next time Load runs.
	/// </summary>
	private void ClickLanguage(string lang, string abLang){
		appholderdata.Language = abLang;
		appholderdata.languageName = lang;
	}
	
	/// <summary>
	/// Ignores b and reads the toggle itself. The onoff_Audio entry's texts[1] is the label when
	/// audio is on and texts[0] when it is off.
	/// </summary>
	public void ClickAudio(bool b){
		appholderdata.AudioOn = toggAudio.isOn;
		
		if (toggAudio.isOn){
			ChangeText(activeItems[8].name + "/Label", 
			           guiProps.Where (t => t.instanceName == "onoff_Audio").FirstOrDefault().texts[1] );
		}else{
			ChangeText(activeItems[8].name + "/Label", 
			           guiProps.Where (t => t.instanceName == "onoff_Audio").FirstOrDefault().texts[0] );
		}
	}
}
