/*
 * Builds a table of UI text keys once, in the constructor, each key holding English, Portuguese,
 * Spanish and French versions. On request it turns that table into a key-to-text dictionary for
 * one language. AddItem fills the table from SetWords, and SelectLanguage reads it through a
 * language code.
 */
using UnityEngine;
using System.Collections.Generic;

public class Words
{
	/// <summary>
	/// Keyed by text identifier such as "Back"; each key holds one WordItem with its four
	/// translations.
	/// </summary>
	private Dictionary<string,WordItem> items;
	
	public Words()
	{
		this.items = new Dictionary<string, WordItem>();
		
		this.SetWords();
	}

	/// <summary>
	/// One entry's translations; AddItem always sets all four fields.
	/// </summary>
	public class WordItem
	{
		public string English;
		public string Portuguese;
		public string Spanish;
		public string French;
	}
	
	/// <summary>
	/// Gets or sets the items.
	/// </summary>
	/// <value>The items.</value>
	public Dictionary<string,WordItem> Items
	{
		get{return this.items;}
		// Replacing the dictionary changes what later SelectLanguage calls return.
		set{this.items = value;}
	}
	
	private void AddItem(string key, string eng, string por, string spn, string fra)
	{
		WordItem tmpItem = new WordItem();
		
		tmpItem.English = eng;
		tmpItem.Portuguese = por;
        tmpItem.Spanish    = spn;
        tmpItem.French     = fra;
		
		// Dictionary.Add throws ArgumentException on a key already present, so a repeated key in
		// SetWords makes the constructor fail.
		this.items.Add(key,tmpItem);
	}
	
	private void SetWords()
	{
		// Argument order is key, then English, Portuguese, Spanish, French, matching AddItem's
		// parameters.
		AddItem("TapToStart",
            "TAP SCREEN TO START",
            "TOQUE A TELA PARA INICIAR",
            "TOQUE EN LA PANTALLA PARA INICIAR",
            "TOUCHER L'ÉCRAN POUR COMMENCER");
		
		AddItem("Back",
            "BACK",
            "VOLTAR",
			"VOLVER",
            "RETOUR");
		
		AddItem("LevelSelect",
            "LEVEL\nSELECTION",
            "ESCOLHER\nFASE",
			"SELECCIÓN\nDE NIVEL",
			"SÉLECTION\nDE NIVEAU");
		
		AddItem("TrainSelect",
            "TRAIN\nSELECTION",
            "ESCOLHER TREM",
			"SELECCION DE TREN",
			"TRAIN SELECCION");
		
		AddItem("Settings",
            "SETTINGS",
            "CONFIGURAR",
			"AJUSTES",
            "PARAMÈTRES");
		
		AddItem("Shop",
            "SHOP",
            "LOJA",
			"TIENDA",
            "BOUTIQUE");
		
		AddItem("StatsFacebook","STATS\n+\nFACEBOOK", "STATUS\n+\nFACEBOOK", "STATS\n+\nFACEBOOK", "STATS\n+\nFACEBOOK");
		
		AddItem("Quit",
            "QUIT GAME",
            "SAIR DO JOGO",
			"SALIR DEL JUEGO",
			"QUITTER LE JEU");
		
		AddItem("Language",
            "LANGUAGE",
            "IDIOMA",
			"IDIOMA",
			"LANGUE");
		
		AddItem("English",
            "ENGLISH",
            "ENGLISH",
			"ENGLISH",
            "ENGLISH");
		
		AddItem("Portuguese",
            "PORTUGUÊS",
            "PORTUGUÊS",
			"PORTUGUÊS",
			"PORTUGUÊS");
		
		AddItem("Spanish",
            "ESPAÑOL",
            "ESPAÑOL",
			"ESPAÑOL",
			"ESPAÑOL");

        AddItem("French",
            "FRANÇAIS",
            "FRANÇAIS",
            "FRANÇAIS",
            "FRANÇAIS");
		
		AddItem("Audio","AUDIO","AUDIO","AUDIO","AUDIO");
		AddItem("On","ON","LIGADO","EN","ON");
		AddItem("Off","OFF","DESLIGADO","OFF","OFF");
		AddItem("Volume",
            "VOLUME",
            "VOLUME",
			"VOLUMEN",
            "VOLUME");
		
		AddItem("SelectLevel","SELECT YOUR STAGE","SELECIONE A FASE","SELECCIONAR LA ETAPA","CHOISISSEZ VOTRE STAGE");
		AddItem("BuyNewStage","BUY NEW STAGE","COMPRAR NOVA FASE","COMPRAR NUEVA ETAPA","ACHETER NOUVELLE ETAPE");
		
		AddItem("SelectTrain","SELECT TRAIN","SELECIONE O TREM","SELECCIONE SU TREN","CHOISISSEZ VOTRE TRAIN");
		AddItem("BuyNewTrain","BUY NEW TRAIN","COMPRAR NOVO TREM","COMPRAR NUEVO TREN","ACHETER NOUVEAU TRAIN");
		AddItem("MadBaron","MAD BARON","MAD BARON","MAD BARON","MAD BARON");
		AddItem("Baroness","BARONESS","BARONESS","BARONESS","BARONESS");
		AddItem("Hiroshi","HIROSHI","HIROSHI","HIROSHI","HIROSHI");
		
		AddItem("WannaQuit","U1312-U1319","U1312-U1319","U1312-U1319","U1312-U1319");
		AddItem("Yes","YES","SIM","SÍ","OUI");
		AddItem("No","NO","NÃO","NO","PAS");
	}
	
	/// <summary>
	/// Selects the language.
	/// </summary>
	/// <returns>The language.</returns>
	public Dictionary<string,string> SelectLanguage(string language)
	{
		// A new dictionary is built on each call, so adding or removing entries in the result does
		// not affect the stored table.
		Dictionary<string,string> tmpWords = new Dictionary<string, string>();
		
		string value = string.Empty;
		string key = string.Empty;
		
		foreach (KeyValuePair<string, WordItem> valueWords in this.items) 
		{
			// Codes are "ENG", "POR", "ESP" and "FRA"; "ENG" is also the default Language in
			// PlayerPrefsManager. There is no default case, and value is only set to empty before
			// the loop, so an unknown code such as "DEU" maps every key to an empty string.
			switch(language)
			{
				case "ENG":
					value = valueWords.Value.English;
					break;
				case "POR":
					value = valueWords.Value.Portuguese;
					break;
				case "ESP":
					value = valueWords.Value.Spanish;
					break;
				case "FRA":
					value = valueWords.Value.French;
					break;
			}
			
			key = valueWords.Key;
			
			// Keys are copied unchanged, so the result has exactly one entry per stored key.
			tmpWords.Add(key,value);
		}
		
		return tmpWords;
	}
}
