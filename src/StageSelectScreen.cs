using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.XPath;
using Object = UnityEngine.Object;

#pragma warning disable 618

/// <summary>
/// The Class that Controls the Stage selection
/// </summary>
public class StageSelectScreen : OptionsAbstract
{
	/// <summary>
	/// Zero-based page index; each page shows three stages, so page 2 starts at levelContent index
	/// 6.
	/// </summary>
	private int page = 0;        //The current stage page
	private bool showNext;        //Decides if shows the next button
	private bool showPrevious;    //Decides if shows the Previous button
	private AsyncOperation asyncLoader;     //The Scene Asynchronous Loader
	private LoadingScreen loadSc;           //The Loading Screen Script
	public delegate void GamePlayLoadDelegate();    //A Deletate do handle GamePlay loading
	public GamePlayLoadDelegate gameplayLoad;       //The Delegate Declaration
	
	/// <summary>
	/// Initializes a new instance of the <see cref="StageSelectScreen"/> class.
	/// </summary>
	/// <param name="guiAssets">The Assets to be used on the screen.</param>
	/// <param name="guiNames">The Names of the Assets to be found.</param>
	/// <param name="appCanvas">The Application Canvas.</param>
	/// <param name="loadmethod">The Method that handles the loading.</param>
	public StageSelectScreen(ref Object[] guiAssets, ref Dictionary<string, int> guiNames, Canvas appCanvas, LoadMethod loadmethod):base(ref guiAssets, ref guiNames, appCanvas, loadmethod)
	{
		page = 0;
	}
	
	/// <summary>
	/// Loads the Event handlers.
	/// </summary>
	public override void Load()
	{
		try
		{
			// The XPath joins the Level screen's controls and titles with the shared controls, and
			// activeItems indexes below depend on the order they come back in.
			this.SetItemsOnScreen("Txt/gui"+appholderdata.languageName,"screen[@name='Level']/control | screen[@name='Level']/screenTitle | screen[@name='Level']/optionTitle | screen[@name='Shared']/control");

	
			int back = this.guiNames["prf_button_back"];
			
			PlayerPrefsManager playerPreferences = new PlayerPrefsManager();
			playerPreferences.LoadLevel();
			
			// Index 0 is the back button, 3 to 5 are the three stage buttons, 6 is previous and 7
			// is next.
			Button returnBtn = this.activeItems[0].GetComponent<Button>();
			returnBtn.onClick.AddListener(delegate {
				this.GoToScreen("Main");
			});
			
			
			Button btnnext = this.activeItems[7].GetComponent<Button>();
			btnnext.onClick.AddListener(delegate {
				this.ChangePageEvent(1);
			});
			
			Button btnprevious = this.activeItems[6].GetComponent<Button>();
			btnprevious.onClick.AddListener(delegate {
				this.ChangePageEvent(-1);
				
			});
			
			Button btnlevel0 = this.activeItems[3].GetComponent<Button>();
			btnlevel0.onClick.AddListener(delegate {
				this.GoToLevel(0);
			});
			
			Button btnlevel1 = this.activeItems[4].GetComponent<Button>();
			btnlevel1.onClick.AddListener(delegate {
				this.GoToLevel(1);
			});
			
			Button btnlevel2 = this.activeItems[5].GetComponent<Button>();
			btnlevel2.onClick.AddListener(delegate {
				this.GoToLevel(2);
			});

			// A zero step redraws the first page and sets the visibility of both arrows without
			// moving the page.
			this.ChangePageEvent(0);	
		}
		catch(UnityException e)
		{
			// The three handlers do the same thing: show the message on the canvas ErrorMessage
			// text, with the inner message and data path when there is an inner exception.
			Text error = GameObject.Find(this.appCanvas.name+"/ErrorMessage").GetComponent<Text>();
			
				if(e.InnerException == null)
				{
					error.text = e.Message;
				}
				else
				{
					error.text = e.InnerException.Message +"\n\n\n"+Application.persistentDataPath;
				}
			
			// Moving it to last sibling draws the error above every other element on the canvas.
			GameObject.Find(this.appCanvas.name+"/ErrorMessage").transform.SetAsLastSibling();
		}
		catch(AndroidJavaException e)
		{
			Text error = GameObject.Find(this.appCanvas.name+"/ErrorMessage").GetComponent<Text>();
			
				if(e.InnerException == null)
				{
					error.text = e.Message;
				}
				else
				{
					error.text = e.InnerException.Message +"\n\n\n"+Application.persistentDataPath;
				}
			
			GameObject.Find(this.appCanvas.name+"/ErrorMessage").transform.SetAsLastSibling();
		}catch(Exception e)
		{
			Text error = GameObject.Find(this.appCanvas.name+"/ErrorMessage").GetComponent<Text>();
			
				if(e.InnerException == null)
				{
					error.text = e.Message;
				}
				else
				{
					error.text = e.InnerException.Message +"\n\n\n"+Application.persistentDataPath;
				}
			
			GameObject.Find(this.appCanvas.name+"/ErrorMessage").transform.SetAsLastSibling();
		}
	}
	
	/// <summary>
	/// Iterates the stages page by page.
	/// </summary>
	void ChangePage()
	{
		for(int i = 0 ; i < 3 ; i++)
		{
			//stageTitles		
			int pageValue = this.page * 3; //{page * 3}
			
			string stagebtnstageName = this.activeItems[i+3].name + "/Text";
			string star1on = this.activeItems[i+3].name + "/Star1on";
			string star2on = this.activeItems[i+3].name + "/Star2on";
			string star3on = this.activeItems[i+3].name + "/Star3on";
			string icoLock = this.activeItems[i+3].name + "/icoLock";
			string thumbnail = this.activeItems[i+3].name + "/Thumbnail";
			
			
			// levelContent must hold at least page*3+3 entries, or this indexer throws.
			this.ChangeText(stagebtnstageName,this.appholderdata.levelContent[pageValue+i].descritiveName);
			this.TakeVisible(star1on,this.appholderdata.levelContent[pageValue+i].star1);
			this.TakeVisible(star2on,this.appholderdata.levelContent[pageValue+i].star2);
			this.TakeVisible(star3on,this.appholderdata.levelContent[pageValue+i].star3);
			this.TakeVisible(icoLock,this.appholderdata.levelContent[pageValue+i].locked);
			this.ChangeSubImage(thumbnail,this.appholderdata.levelContent[pageValue+i].screenshot);
		}
		
		float positionFix = 0.0f;
		float positionFixPrevious =  0.0f;
		
		// A hidden arrow is moved 2000 units up rather than disabled, which takes it off screen
		// while its listener stays attached.
		if(!this.showNext)
		{
			positionFix = 2000.0f;
		}
		
		// guiProps[7] keeps the next button's layout position, so the offset is always measured
		// from there and a repeated redraw does not add up.
		GUIProps guiprops = this.guiProps[7];
		
		RectTransform btnNext = this.activeItems[7].GetComponent<RectTransform>();
		btnNext.anchoredPosition3D = new Vector3(guiprops.position.x,guiprops.position.y+positionFix,guiprops.position.z);
		
		if(!this.showPrevious)
		{
			positionFixPrevious = 2000.0f;
		}
		
		guiprops = this.guiProps[6];
		RectTransform btnPrevious = this.activeItems[6].GetComponent<RectTransform>();
		btnPrevious.anchoredPosition3D = new Vector3(guiprops.position.x,guiprops.position.y+positionFixPrevious,guiprops.position.z);
	}

    /// <summary>
    /// Handles the click on return button (go to main screen)
    /// </summary>
    /// <param name="screenName">The screen name .</param>
    public void GoToScreen(string screenName)
    {
        this.audioholder.Play("MenuItem1");
        this.UnloadScreen();
        this.loadMethod(screenName);
    }

    /// <summary>
    /// Handles the change page event.
    /// </summary>
    /// <param name="direction">The direction of the page pagination.</param>
    public void ChangePageEvent(int direction)
	{
		
		this.audioholder.Play("MenuItem1");
		
		// The page is not clamped here; it relies on the arrows being moved off screen at the
		// first and last page.
		this.page = this.page + direction;
		
		this.showPrevious = this.page > 0;
		// Integer division drops a partial page, so with 7 stages only pages 0 and 1 can be
		// reached and stage 7 is never shown.
		this.showNext = this.page < (this.appholderdata.levelContent.Count / 3)-1;

		
		this.ChangePage();
	}
	
	 /// <summary>
     /// Handles the Selected Go To Level button.
     /// </summary>
     /// <param name="buttonIndex">Index of the Selected Button.</param>
    public void GoToLevel(int buttonIndex)
    {
        this.audioholder.Play("MenuItem1");

        int pageValue = this.page * 3;

        // A click on a locked stage only plays the sound and leaves the screen as it is.
        if (!this.appholderdata.levelContent[pageValue + buttonIndex].locked)
        {
            this.appholderdata.SelectedLevelMap = this.appholderdata.levelContent[pageValue + buttonIndex].mapText;
            this.appholderdata.SelectedMapSkin = this.appholderdata.levelContent[pageValue + buttonIndex].identityWord;
            this.appholderdata.actualLevelIndex = pageValue + buttonIndex;

            //We preserve the Object appholderdata for the gameplay
            Object.DontDestroyOnLoad(this.appholderdata);

            //With the loader correctly positioned, we get the Gameobject

            GameObject loader = GameObject.FindGameObjectWithTag("GameController");
            this.loadSc = loader.GetComponent<LoadingScreen>();


            //To clean the memory from these GameObjects before loading the GamePlay
            for (int j = this.activeItems.Count - 1; j >= 0; j--)
            {
                Object.Destroy(this.activeItems[j]);
                this.activeItems.RemoveAt(j);
            }

            // gameplayLoad must be assigned before a stage is clicked, or this call throws.
            this.gameplayLoad();
        }
    }
}
