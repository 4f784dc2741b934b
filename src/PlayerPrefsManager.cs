/*
 * Keeps player settings and progress in memory and copies them to and from Unity PlayerPrefs,
 * where every value is stored as a string. Scalars use one key each, and the three lists are
 * flattened into single strings, with ';' between fields and '|' between records (completed levels
 * use ';' only). LoadPlayerPrefs parses those strings back and SavePlayerPrefs writes them, while
 * AddLevel and LoadLevel work directly on the stored level string. For a first run, call Default
 * before LoadPlayerPrefs, because three loaded fields fall back to their current values when their
 * key is empty.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;
using System.Xml.XPath;

public class PlayerPrefsManager
{
	public RuntimePlatform myPlatform = RuntimePlatform.WSAPlayerX86;
	
	/// <summary>
	/// Only the lists are created here; the string properties stay null until Default or
	/// LoadPlayerPrefs sets them.
	/// </summary>
	public PlayerPrefsManager(){
		this.CompletedLevels = new List<string>();
		this.levelContent = new List<LevelContent>();
		this.trainContent = new List<TrainContent>();
	}
	
	public string SelectedLevelMap {get; set; }
	public string SelectedMapSkin {get; set; }
	public string Language {get; set; }
	public string languageName {get; set; }
	public string Train {get; set; }
	public bool AudioOn {get; set; }
	public float AudioVolume {get; set; }
	
	public List<string> CompletedLevels {get; set; }
	public List<LevelContent> levelContent {get; set; }
	public List<TrainContent> trainContent {get; set; }
	
	public bool InfiniteCoal {get; set; } //Hack Feature - Low Consumption

	/// <summary>
	/// Defaults for a first run.
	/// </summary>
	public void Default()
	{
		// These are the values LoadPlayerPrefs keeps when the keys for SelectedLevelMap,
		// SelectedMapSkin and Train are missing or empty; InfiniteCoal is not reset here.
		this.SelectedLevelMap = string.Empty;
		this.SelectedMapSkin = "country";
		this.Language = "ENG";
		this.languageName = "English";
		this.Train = "MAD BARON";
		this.AudioOn = true;
		this.AudioVolume = 0.5f;
		
		// New lists replace the old ones, so any previously loaded levels, trains or completed
		// entries are dropped.
		this.CompletedLevels = new List<string>();
		this.levelContent = new List<LevelContent>();
		this.trainContent = new List<TrainContent>();
	}
	
	
	
	public void LoadPlayerPrefs()
	{
		// PlayerPrefs.GetString returns an empty string for a missing key, which is why every
		// check below compares against string.Empty.
		string spSelLevelMap = PlayerPrefs.GetString("SelectedLevelMap");
		string spSelMapSkin = PlayerPrefs.GetString("SelectedMapSkin");
		string spLanguage = PlayerPrefs.GetString("Language");
		string splanguageName = PlayerPrefs.GetString("languageName");
		string spTrain = PlayerPrefs.GetString("Train");
		string spAudioOn = PlayerPrefs.GetString("AudioOn");
		string spAudioVolume = PlayerPrefs.GetString("AudioVolume");
		
		// Lowercasing lets the comparison below accept the "True" text that bool.ToString writes
		// in SavePlayerPrefs.
		string spInfiniteCoal = PlayerPrefs.GetString("infinitecoal").ToLower();
		
		this.SelectedLevelMap = spSelLevelMap != string.Empty ? spSelLevelMap : this.SelectedLevelMap;
		
		this.SelectedMapSkin = spSelMapSkin != string.Empty ? spSelMapSkin : this.SelectedMapSkin;
		
		this.Language = spLanguage != string.Empty ? spLanguage : "ENG";
		this.languageName = splanguageName != string.Empty ? splanguageName : "English";
		
		this.Train = spTrain != string.Empty ? spTrain : this.Train;
		
		// bool.Parse ignores case, so "True" and "False" written by SavePlayerPrefs parse back;
		// any other non-empty text throws FormatException.
		this.AudioOn = spAudioOn != string.Empty ? bool.Parse(spAudioOn) : true;

		this.AudioVolume = spAudioVolume != string.Empty ? float.Parse(spAudioVolume) : 0.5f;
		
		this.InfiniteCoal = spInfiniteCoal == "true" ? true : false;
		
		
		//ARRAYS==========================================
		string[] completeds = PlayerPrefs.GetString("CompletedLevels").Split(';');
		
		
		if(this.CompletedLevels == null)
		{
			this.CompletedLevels = new List<string>();
		}
		
		// Entries are appended to the existing list rather than replacing it, so loading twice
		// into the same instance repeats them.
		foreach(string setVessel in completeds)
		{
			if(setVessel != string.Empty)
			{
				this.CompletedLevels.Add(setVessel);
			}
		}
		
		// Each record is descritiveName;identityWord;mapText;locked;screenshot;star1;star2;star3,
		// so "A;b;c;False;s;True;False;False" loads an unlocked level with only star1 set. A
		// record with fewer than eight fields throws IndexOutOfRangeException, and field text must
		// not contain ';' or '|'.
		string[] levelTemplates = PlayerPrefs.GetString("levelContent").Split('|');
		
		foreach(string setLevelContent in levelTemplates)
		{
			// Skipping empty records also absorbs the leading '|' that AddLevel produces when the
			// stored string was empty.
			if(setLevelContent != string.Empty)
			{
				string[] setLevelContentValues = setLevelContent.Split(';');
				LevelContent levelcontenttmp = new LevelContent();
				
				levelcontenttmp.descritiveName = setLevelContentValues[0];
				levelcontenttmp.identityWord = setLevelContentValues[1];
				levelcontenttmp.mapText = setLevelContentValues[2];
				levelcontenttmp.locked = bool.Parse(setLevelContentValues[3]);
				levelcontenttmp.screenshot = setLevelContentValues[4];
				levelcontenttmp.star1 = bool.Parse(setLevelContentValues[5]);
				levelcontenttmp.star2 = bool.Parse(setLevelContentValues[6]);
				levelcontenttmp.star3 = bool.Parse(setLevelContentValues[7]);
				
				this.levelContent.Add(levelcontenttmp);
			}
		}
		
		string[] levelTrains = PlayerPrefs.GetString("trainContent").Split('|');
		
		foreach(string setTrainContent in levelTrains)
		{
			if(setTrainContent != string.Empty)
			{
				string[] setTrainContentValues = setTrainContent.Split(';');
				
				TrainContent traincontenttmp = new TrainContent();
				
				traincontenttmp.descritiveName = setTrainContentValues[0];
				traincontenttmp.prefabName = setTrainContentValues[1];
				traincontenttmp.locked = bool.Parse(setTrainContentValues[2]);
				traincontenttmp.screenshot = setTrainContentValues[3];
				traincontenttmp.selected = bool.Parse(setTrainContentValues[4]);
				
				this.trainContent.Add(traincontenttmp);
			}
		}
	}
	
	public void SavePlayerPrefs()
	{
		// DeleteAll clears every PlayerPrefs key, including any written elsewhere, so only the
		// keys set in this method remain afterwards.
		PlayerPrefs.DeleteAll();
		
		PlayerPrefs.SetString("SelectedLevelMap",this.SelectedLevelMap);
		PlayerPrefs.SetString("SelectedMapSkin",this.SelectedMapSkin);
		PlayerPrefs.SetString("Language",this.Language);
		PlayerPrefs.SetString("languageName",this.languageName);
		PlayerPrefs.SetString("Train",this.Train);
		PlayerPrefs.SetString("AudioOn",this.AudioOn.ToString());
		PlayerPrefs.SetString("AudioVolume",this.AudioVolume.ToString());
		
		PlayerPrefs.SetString("infinitecoal",this.InfiniteCoal.ToString()); //Hack Feature - Low Consumption
		
		//ARRAYS==========================================
		string setCompleted = string.Empty;
		string completedLevelContent = string.Empty;
		string completedTrainContent = string.Empty;
		
		// Each record ends with '|', and the trailing separator is cut further down, so two levels
		// produce "r1|r2" rather than "r1|r2|".
		foreach(LevelContent setLevelValues in this.levelContent)
		{
			string completedLevelValues = setLevelValues.descritiveName+";"+
				setLevelValues.identityWord+";"+
					setLevelValues.mapText+";"+
					setLevelValues.locked.ToString()+";"+
					setLevelValues.screenshot+";"+
					setLevelValues.star1.ToString()+";"+
					setLevelValues.star2.ToString()+";"+
					setLevelValues.star3.ToString()+
					"|";
			
			completedLevelContent+=completedLevelValues;
		}
		
		foreach(TrainContent setTrainValues in this.trainContent)
		{
			string completedTrainValues = setTrainValues.descritiveName+";"+
				setTrainValues.prefabName+";"+
					setTrainValues.locked.ToString()+";"+
					setTrainValues.screenshot+";"+
					setTrainValues.selected.ToString()+
					"|";
			
			completedTrainContent+=completedTrainValues;
		}
		
		// The null-coalescing fallback lets a null CompletedLevels save as an empty string instead
		// of throwing.
		foreach(string setVessel in this.CompletedLevels ?? new List<string>())
		{
			setCompleted += setVessel + ";";
		}
		
		// Substring drops the final separator added by the loops, e.g. "L1;L2;" becomes "L1;L2";
		// the empty check avoids Substring(0, -1), which would throw.
		if(setCompleted != string.Empty)
		{
			setCompleted = setCompleted.Substring(0,setCompleted.Length-1);
		}
		
		if(completedLevelContent != string.Empty)
		{
			completedLevelContent = completedLevelContent.Substring(0,completedLevelContent.Length-1);
		}
		
		if(completedTrainContent != string.Empty)
		{
			completedTrainContent = completedTrainContent.Substring(0,completedTrainContent.Length-1);
		}
		
		
		
		PlayerPrefs.DeleteKey("CompletedLevels");
		PlayerPrefs.DeleteKey("levelContent");
		PlayerPrefs.DeleteKey("trainContent");
		
		PlayerPrefs.SetString("CompletedLevels",setCompleted);
		PlayerPrefs.SetString("levelContent",completedLevelContent);
		PlayerPrefs.SetString("trainContent",completedTrainContent);
	}
	
	/// <summary>
	/// Appends the given levels to the stored level content.
	/// </summary>
	/// <param name="levels">Levels.</param>
	public void AddLevel(List<LevelContent> levels)
	{
		// Works only on the stored string: the in-memory levelContent list is not updated, and
		// LoadPlayerPrefs must run again to see the new levels.
		string setLevelContent = PlayerPrefs.GetString("levelContent");
		string completedLevelContent = string.Empty;
		
		
		foreach(LevelContent setLevelValues in levels)
		{
			// The '|' goes before each record so it can be appended to existing text: stored "r1"
			// plus one new level gives "r1|r2", and an empty store gives "|r2", whose empty first
			// segment LoadPlayerPrefs skips.
			string completedLevelValues = "|"+setLevelValues.descritiveName+";"+
				setLevelValues.identityWord+";"+
					setLevelValues.mapText+";"+
					setLevelValues.locked.ToString()+";"+
					setLevelValues.screenshot+";"+
					setLevelValues.star1.ToString()+";"+
					setLevelValues.star2.ToString()+";"+
					setLevelValues.star3.ToString();
			
			completedLevelContent+=completedLevelValues;
		}
		
		setLevelContent+=completedLevelContent;
		
		PlayerPrefs.SetString("levelContent",setLevelContent);
	}
	
	public string LoadLevel()
	{
		string levelcontent =  PlayerPrefs.GetString("levelContent");
		
		return levelcontent;
	}
	
	
	/// <summary>
	/// Shows the values as stored in PlayerPrefs rather than the in-memory properties; op 0 labels
	/// the output "Loading" and any other value "Saving".
	/// </summary>
	private void PrintResults(int op)
	{
		string operation = op == 0 ? "Loading" : "Saving";
		
		MonoBehaviour.print(operation);
		
		MonoBehaviour.print("SelectedLevelMap  "+PlayerPrefs.GetString("SelectedLevelMap"));
		
		MonoBehaviour.print("SelectedMapSkin  "+PlayerPrefs.GetString("SelectedMapSkin"));
		
		MonoBehaviour.print("Language  "+PlayerPrefs.GetString("Language"));
		
		MonoBehaviour.print(PlayerPrefs.GetString("languageName"));
		
		MonoBehaviour.print(PlayerPrefs.GetString("Train"));
		
		MonoBehaviour.print(PlayerPrefs.GetString("AudioOn"));
		
		MonoBehaviour.print(PlayerPrefs.GetString("AudioVolume"));
		
		MonoBehaviour.print(PlayerPrefs.GetString("CompletedLevels"));
		
		MonoBehaviour.print("levelContent   "+PlayerPrefs.GetString("levelContent"));
		
		MonoBehaviour.print(PlayerPrefs.GetString("trainContent"));
		
		MonoBehaviour.print("infinitecoal   "+PlayerPrefs.GetString("infinitecoal"));
		
		
	}
}
