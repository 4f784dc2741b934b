using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

#pragma warning disable 618

/// <summary>
/// The Class to Handle Train selection
/// </summary>
public class TrainSelectScreen : OptionsAbstract
{
	/// <summary>
	/// Initializes a new instance of the <see cref="TrainSelectScreen"/> class.
	/// </summary>
	/// <param name="guiAssets">The Assets to be used on the screen.</param>
	/// <param name="guiNames">The Names of the Assets to be found.</param>
	/// <param name="appCanvas">The Application Canvas.</param>
	/// <param name="loadmethod">The Method that handles the loading.</param>
	public TrainSelectScreen(ref Object[] guiAssets, ref Dictionary<string, int> guiNames, Canvas appCanvas, LoadMethod loadmethod):base(ref guiAssets, ref guiNames, appCanvas, loadmethod)
	{
		
	}
	
	/// <summary>
	/// Loads the Event handlers.
	/// </summary>
	public override void Load()
	{
		this.SetItemsOnScreen("Txt/gui"+appholderdata.languageName,"screen[@name='Train']/control | screen[@name='Train']/screenTitle | screen[@name='Train']/optionTitle | screen[@name='Shared']/control");
	
		int back = this.guiNames["prf_button_back"];
		
		// Slots 3 to 5 always get these three thumbnails no matter what trainContent holds, so
		// their order has to match trainContent 0 to 2.
		this.ChangeSubImage(this.activeItems[3].name+"/Thumbnail","Images/thumbs/thumb_MadBaron");
		this.ChangeSubImage(this.activeItems[4].name+"/Thumbnail","Images/thumbs/thumb_Baroness");
		this.ChangeSubImage(this.activeItems[5].name+"/Thumbnail","Images/thumbs/thumb_Hiroshi");
		
		this.ChangeText(this.activeItems[3].name+"/Text",this.appholderdata.trainContent[0].descritiveName);
		this.ChangeText(this.activeItems[4].name+"/Text",this.appholderdata.trainContent[1].descritiveName);
		this.ChangeText(this.activeItems[5].name+"/Text",this.appholderdata.trainContent[2].descritiveName);
		
		//Desligando os icones de shop
		this.TakeVisible(this.activeItems[3].name+"/icoShop",false);
		this.TakeVisible(this.activeItems[4].name+"/icoShop",false);
		
		//Desligando os icones de Selecionado
		this.TakeVisible(this.activeItems[3].name+"/icoChecked",false);
		this.TakeVisible(this.activeItems[4].name+"/icoChecked",false);
		this.TakeVisible(this.activeItems[5].name+"/icoChecked",false);
		
		// Slot 5 gets no click listener, so only trains 0 and 1 can be selected from this screen.
		Button btnMain = this.activeItems[0].GetComponent<Button>();
		btnMain.onClick.AddListener(delegate {
                this.GoToScreen("Main");
			});
		
		
		Button btnDef = this.activeItems[3].GetComponent<Button>();
		btnDef.onClick.AddListener(delegate {
			this.SelectTrain(0);
		});
		
		Button btn1 = this.activeItems[4].GetComponent<Button>();
		btn1.onClick.AddListener(delegate {
			this.SelectTrain(1);
		});
		
		// The stored selection is matched by its English descriptive name; any other value,
		// including the third train's, leaves every train unchecked.
		switch(this.appholderdata.SelectedTrain)
				{
					case "MAD BARON":
						this.SelectTrain(0);
						break;
					case "BARONESS":
						this.SelectTrain(1);
						break;
				}
	}

    public void GoToScreen(string screenName)
    {
        this.audioholder.Play("MenuItem1");

        this.UnloadScreen();
        this.loadMethod(screenName);
    }
	
	/// <summary>
	/// Handles the Selection of the Train
	/// </summary>
	/// <param name="index">The selected button index.</param>
	public void SelectTrain(int index)
	{
		// Every train is marked unselected and every btn_train check icon is hidden before the new
		// choice is applied.
		this.audioholder.Play("MenuItem1");
		
		//Rodamos os botões e marcamos todos como unselect
		foreach(TrainContent content in this.appholderdata.trainContent)
		{
			content.selected = false;
			
			foreach(GameObject item in this.activeItems)
			{
				if(item.name.Contains("btn_train"))
				{
					//Desligando os icones de Selecionado
					this.TakeVisible(item.name+"/icoChecked",false);
				}
			}
		}
		
		// Choosing a locked train clears the selection without setting a new one, but the cleared
		// state is still saved.
		if(!this.appholderdata.trainContent[index].locked)
		{
			this.appholderdata.trainContent[index].selected = true;
			this.appholderdata.actualTrainIndex = index;
			this.TakeVisible(this.activeItems[3+index].name+"/icoChecked",true);
			this.appholderdata.SelectedTrain = this.appholderdata.trainContent[index].descritiveName;
		}

		// Saving after every click means the selection, or its clearing, persists at once.
		this.appholderdata.SavePlayerPrefs();
     
	}
	
}
