/*
 * Builds the main menu from the Main entries in the language's gui text. It wires five items to
 * navigation: level select, train select, settings, shop and quit confirmation. Each click plays
 * the MenuItem1 sound, unloads this screen and asks the injected load method for the named screen.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
public class MainMenuScreen : OptionsAbstract
{
    private OptionsAbstract nextScreen;

    public MainMenuScreen(ref Object[] guiAssets, ref Dictionary<string, int> guiNames, Canvas appCanvas, OptionsAbstract.LoadMethod loadmethod) : base(ref guiAssets, ref guiNames, appCanvas, loadmethod) {
    }
    public override void Load() {
        base.SetItemsOnScreen("Txt/gui" + appholderdata.languageName, "screen[@name='Main']/control | screen[@name='Main']/screenTitle");

		int buttonLevelIndex = guiNames["prf_button_level_menu"];
		int buttonTrainIndex = guiNames["prf_button_train_menu"];
		int buttonSettingsIndex = guiNames["prf_button_settings_menu"];
		int buttonShopIndex = guiNames["prf_button_shop_menu"];
		int buttonShutdownIndex = guiNames["prf_button_shutdown"];		


		// Buttons are taken by position in activeItems, so positions 1 to 4 and 6 must carry
		// Button components or reading onClick throws.
		Button bLevel = activeItems[1].GetComponent<Button>();		
		bLevel.onClick.AddListener(delegate {
			this.GoToScreen("LevelSelect");
		});

		Button bTrain = activeItems[2].GetComponent<Button>();		
		bTrain.onClick.AddListener(delegate {
			this.GoToScreen("TrainSelect");
		});

		Button bSettings = activeItems[3].GetComponent<Button>();		
		bSettings.onClick.AddListener(delegate {
			this.GoToScreen("Settings");
		});

		Button bShop = activeItems[4].GetComponent<Button>();		
		bShop.onClick.AddListener(delegate {
			this.GoToScreen("Shop");
		});



		Button bQuit = activeItems[6].GetComponent<Button>();		
		bQuit.onClick.AddListener(delegate {
			this.GoToScreen("ConfirmQuit");
		});
    }

    public void GoToScreen(string screenName)
    {
		audioholder.Play("MenuItem1");
        UnloadScreen();
        loadMethod(screenName);
    }
}
