/*
 * Runs an in-app shop screen that lists stages, trains and extra items, lets the player page
 * through each category and buys the shown item through a Purchaser component. Load lays out the
 * controls, invokes the host-supplied readXml callback, parses the shop XML held in the shared www
 * field into three lists, and ends by invoking readImages. GetXmlServer and GetImages fetch the
 * list and thumbnails frame by frame with five-second timeouts, and only a successful list fetch
 * sets connectionSuccess, which gates paging and buying. A buy opens a confirm window and sets
 * blockedScreen until CancelBuy runs. A bought stage or train then goes through the download
 * callback, and DownloadStage caches the asset bundle and registers the stage's levels.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Shop screen listing stages, trains and extra items for purchase
/// </summary>
public class ShopScreen : OptionsAbstract
{
	string content;
	/// <summary>
	/// Each message table is keyed by the codes ENG, POR and ESP and read with
	/// appholderdata.Language, so any other language code throws KeyNotFoundException on lookup.
	/// </summary>
	Dictionary<string, string> confirmMessages = new Dictionary<string, string>();
	// {"{0}" é onde o nome/conteúdo é substituido no preco no método ClickBuyButton();
	// fica assim: "CONFIRM\n \"{0}\" \nPURCHASE FOR {1}?"
	// mas quando aparece na tela: CONFIRM\n"Ghost Rain"\nPURCHASE...
	Dictionary<string, string> connectingMessages = new Dictionary<string, string>();
	/// <summary>
	/// The connecting, connection-failure and no-items tables pack a title and a body separated by
	/// ';', which the code splits into itemName and itemDescription.
	/// </summary>
	Dictionary<string, string> connectionFailMessages = new Dictionary<string, string>();
	Dictionary<string, string> notItems = new Dictionary<string, string>();
	/// <summary>
	/// Replaces the confirm window's text after an extra item has been bought.
	/// </summary>
	Dictionary<string, string> purchaseSucceeded = new Dictionary<string, string>();
	//IAP VERSION
	public delegate void VoidWithoutParameter();
	/// <summary>
	/// Load invokes readXml before parsing and readImages at its end, and ConfirmBuy invokes
	/// download after a successful stage or train purchase. None is checked for null, so
	/// IdentifyDelegates must run before Load.
	/// </summary>
	public VoidWithoutParameter readXml;
	public VoidWithoutParameter readImages;
	public VoidWithoutParameter download;
	//end IAP VERSION
	WWW www;
	/// <summary>
	/// GetXmlServer requests this address only when www is still null.
	/// </summary>
	string serverURL = "http://www.gamestudio.example/madbaron/shop/shoplist.php";
	/// <summary>
	/// Set only by GetXmlServer. While false, ClickBuyButton and ProceedPage do nothing.
	/// </summary>
	bool connectionSuccess = false;
	/// <summary>
	/// Set together with assetBundleSubDirectory and assetBundleName in ConfirmBuy, and read by
	/// DownloadStage.
	/// </summary>
	string bundleUrl;

	GameObject windowConfirm;
	RectTransform rectYesBuy;
	RectTransform rectNoBuy;
	RectTransform rectOkBuy;
	/// <summary>
	/// Must be exactly "stages", "trains" or "extraItems", because every switch on it matches those
	/// strings and does nothing for any other value.
	/// </summary>
	string selectedCategory;
	List<ItemBuy> listStages;
	List<ItemBuy> listTrains;
	List<ItemBuy> listExtraItems;
	/// <summary>
	/// Index of the item shown in each list. ProceedPage adds the step to it and FillItemWindow
	/// clamps it back into range through its ref parameter.
	/// </summary>
	int stagesPage = 0;
	int trainsPage = 0;
	int extraItemsPage = 0;
	string assetBundleSubDirectory;
	string assetBundleName;
	/// <summary>
	/// Computed by ProceedPage and then read by FillItemWindow, which moves a button off screen
	/// when its flag is false.
	/// </summary>
	bool showNext = false;
	bool showPrevious = false;
	/// <summary>
	/// Anchored positions captured in Load, so that hiding a button by an offset can always be
	/// undone exactly.
	/// </summary>
	Vector2 originalNext;
	Vector2 originalPrevious;
	Text itemName;
	Text itemDescription;
	Text itemPrice;
	RawImage itemThumb;
	/// <summary>
	/// Shown in place of a thumbnail when the selected category has no items.
	/// </summary>
	Texture2D texComingSoon;
	Text confirmWindowMessage;


	Vector3 previousPos;
	Vector3 nextPos;

	/// <summary>
	/// True while a confirm window is open. It blocks leaving the screen, paging, switching
	/// category and opening a second window.
	/// </summary>
	bool blockedScreen = false;

	Vector3 okOriginalPos;
	Vector3 okActual;

	/// <summary>
	/// Purchase requests go through this component's ItemName and BuyNonConsumable, and the result
	/// is read back from OutputMessage.
	/// </summary>
	Purchaser purch;

	public ShopScreen(ref UnityEngine.Object[] guiAssets, ref Dictionary<string, int> guiNames, Canvas appCanvas, LoadMethod loadmethod) : base(ref guiAssets, ref guiNames, appCanvas, loadmethod)
	{
		confirmMessages.Add("ENG", "CONFIRM\n \"{0}\" \nPURCHASE FOR {1}?");
		confirmMessages.Add("POR", "CONFIRMA COMPRA DE\n \"{0}\" \nPOR {1}?");
		confirmMessages.Add("ESP", "CONFIRMA LA COMPRA DE\n \"{0}\" \nPOR {1}?");

		connectingMessages.Add("ENG", "CONNECTING TO SERVER;PLEASE WAIT");
		connectingMessages.Add("POR", "CONECTANDO O SERVIDOR;POR FAVOR AGUARDE");
		connectingMessages.Add("ESP", "CONECTAR EL SERVIDOR;POR FAVOR, ESPERE");

		connectionFailMessages.Add("ENG", "UNABLE TO CONNECT;VERIFY YOUR CONNECTION\nAND TRY AGAIN");
		connectionFailMessages.Add("POR", "IMPOSSÍVEL CONECTAR;VERIFIQUE SUA CONEXÃO\nE TENTE NOVAMENTE");
		connectionFailMessages.Add("ESP", "NO SE PUEDE CONECTAR;REVISE SU CONEXIÓN Y TRATA OTRA VEZ");

		notItems.Add("ENG", "NOT ITEMS FOR SALE;There´s No Items for Sale\nin this Category.\nPlease, Try Again later.");
		notItems.Add("POR", "NÃO HÁ ÍTENS A VENDA;Não há Ítens a venda\nnesta Categoria.\nPor favor, tente mais tarde");
		notItems.Add("ESP", "NO TIENE ARTÍCULOS EN VENTA;No hay artículos para\nla venta en esta categoría.\nPor favor, inténtelo de\nnuevo más tarde.");

		purchaseSucceeded.Add("ENG", "PURCHASE SUCCEEDED");
		purchaseSucceeded.Add("POR", "COMPRA EFETUADA");
		purchaseSucceeded.Add("ESP", "COMPRA COMPLETA");

		// Starts false so that the first Load parses the shop XML.
		this.XmlLoaded = false;

		// texComingSoon and purch are resolved once here and reused on every later Load.
		texComingSoon = Resources.Load<Texture2D>("Images/thumbs/comingSoon");
		purch = appCanvas.GetComponent<Purchaser>();
	}

	/// <summary>
	/// Set true by LoadFromShopXML once a non-empty response has been parsed. After that, Load
	/// skips parsing and GetXmlServer skips the request.
	/// </summary>
	public bool XmlLoaded{get;set;}

	/// <summary>
	/// Callback to use while AssetBundles is loading
	/// </summary>
	public void IdentifyDelegates(VoidWithoutParameter readXml, VoidWithoutParameter readImages, VoidWithoutParameter download)
	{
		// The three callbacks are stored as given. Load calls readXml and readImages without a
		// null check.
		this.readXml = readXml;
		this.readImages = readImages;
		this.download = download;
	}

	public override void Load()
	{		
		// The XPath union pulls the shop controls, title and shared controls from the language's
		// GUI file. The activeItems indices below rely on this order: 0 back, 2 item panel, 3
		// previous, 4 next, 5 thumbnail, 6 buy, 7 to 9 category buttons.
		this.SetItemsOnScreen("Txt/gui" + appholderdata.languageName, "screen[@name='Shop']/control | screen[@name='Shop']/screenTitle | screen[@name='Shared']/control");

		stagesPage = 0;
		trainsPage = 0;

		//associar na lista de botoes o nome do botao a variavel correspondente
		int back = guiNames["prf_button_back"];

		Button bttn = activeItems[0].GetComponent<Button>();
		// GoToScreen ignores the click while a confirm window is open.
		bttn.onClick.AddListener(() => { GoToScreen("Main"); } );

		// Whatever readXml does, www must be assigned by the time it returns, because the next
		// lines read it.
		readXml();	

		while(!(www.isDone))
		{
			continue;
		}

		// The flag is tested once here, so all three categories are parsed in the same pass even
		// though the first call already sets XmlLoaded.
		if(!XmlLoaded)
		{
			listStages = LoadFromShopXML("category[@id='stages']/item");
			listTrains = LoadFromShopXML("category[@id='trains']/item");
			listExtraItems = LoadFromShopXML("category[@id='items']/item");
		}

		selectedCategory = "stages";
		GameObject itemPanel = activeItems[2];
		// Adds an aspect-ratio component to every descendant of the item panel.
		this.ResizeHierarchy(itemPanel);

		Button bttnPrevious = activeItems[3].GetComponent<Button>();
		bttnPrevious.onClick.AddListener(() => { ProceedPage(-1); } );
		// The positions are captured before FillItemWindow applies any hiding offset.
		originalPrevious = activeItems[3].GetComponent<RectTransform>().anchoredPosition;

		Button bttnNext = activeItems[4].GetComponent<Button>();
		bttnNext.onClick.AddListener(() => { ProceedPage(1); } );
		originalNext = activeItems[4].GetComponent<RectTransform>().anchoredPosition;


		Text textNext = GameObject.Find(guiProps[4].instanceName + "/Text").GetComponent<Text>();
		Text textPrevious = GameObject.Find(guiProps[3].instanceName + "/Text").GetComponent<Text>();
		// The arrow labels stay empty. The buttons are shown or hidden by moving them.
		textPrevious.text = string.Empty;
		textNext.text = string.Empty;

		//Botão comprar
		Button bttnBuyButton = activeItems[6].GetComponent<Button>();
		bttnBuyButton.onClick.AddListener(() => { ClickBuyButton(); } );

		//Botão Stages
		Button bttnStages = activeItems[7].GetComponent<Button>();
		// The selection changes only when the screen is unblocked, but ProceedPage(0) always runs.
		// It returns at once while blocked, and otherwise it redraws the chosen category at its
		// saved page.
		bttnStages.onClick.AddListener(() => 
			{if(!blockedScreen){selectedCategory = "stages";}; ProceedPage(0); } );

		//Botão Trains
		Button bttnTrains = activeItems[8].GetComponent<Button>();
		bttnTrains.onClick.AddListener(() => 
			{if(!blockedScreen){selectedCategory = "trains";}; ProceedPage(0); } );

		//Botão Items
		Button bttnItems = activeItems[9].GetComponent<Button>();
		bttnItems.onClick.AddListener(() => 
			{if(!blockedScreen){selectedCategory = "extraItems";}; ProceedPage(0); } );

		itemThumb = activeItems[5].GetComponent<RawImage>();

		//Texto do item "coming soon"
		Text txtComing = GameObject.Find(guiProps[6].instanceName + "/Text").GetComponent<Text>();
		// The "coming soon" label takes the first text configured for control 6.
		txtComing.text = guiProps[6].texts[0];

		// The name, description and price labels are created at runtime and parented to the canvas
		// rather than to the screen's items, which is why GoToScreen destroys them by hand.
		GameObject objName = new GameObject();
		objName.transform.SetParent(appCanvas.transform);
		itemName = objName.AddComponent<Text>();
		itemName.font = Resources.Load<Font>("Fonts/Kanit-BoldItalic");
		itemName.verticalOverflow = VerticalWrapMode.Overflow;
		itemName.horizontalOverflow = HorizontalWrapMode.Overflow;
		itemName.fontSize = 30;
		itemName.alignment = TextAnchor.MiddleCenter;
		itemName.color = Color.black;

		GameObject objDescription = new GameObject();
		objDescription.transform.SetParent(appCanvas.transform);
		itemDescription = objDescription.AddComponent<Text>();
		itemDescription.font = Resources.Load<Font>("Fonts/Kanit-Italic");
		itemDescription.verticalOverflow = VerticalWrapMode.Overflow;
		itemDescription.horizontalOverflow = HorizontalWrapMode.Overflow;
		itemDescription.fontSize = 30;
		itemDescription.alignment = TextAnchor.UpperCenter;
		itemDescription.color = Color.black;

		GameObject objPrice = new GameObject();
		objPrice.transform.SetParent(appCanvas.transform);
		itemPrice = objPrice.AddComponent<Text>();
		itemPrice.font = Resources.Load<Font>("Fonts/Kanit-BoldItalic");
		itemPrice.verticalOverflow = VerticalWrapMode.Overflow;
		itemPrice.horizontalOverflow = HorizontalWrapMode.Overflow;
		itemPrice.fontSize = 30;
		itemPrice.alignment = TextAnchor.MiddleCenter;
		itemPrice.color = Color.black;

		AddAspectRatio(objName);
		AddAspectRatio(objDescription);
		AddAspectRatio(objPrice);

		RectTransform bgget = activeItems[2].GetComponent<RectTransform>();
		RectTransform nameget = itemName.GetComponent<RectTransform>();
		RectTransform descget = itemDescription.GetComponent<RectTransform>();
		RectTransform priceget = itemPrice.GetComponent<RectTransform>();
		RectTransform buyrect = activeItems[6].GetComponent<RectTransform>();

		// The name sits half its own height above the panel's anchor, the description one
		// name-height below the name, and the price three buy-button heights above the buy button.
		// For example, with the panel at y 0 and a name height of 60, the name lands at y 30 and
		// the description at y -30. A z of -2 draws the labels in front.
		nameget.anchoredPosition3D = new Vector3(bgget.anchoredPosition.x, bgget.anchoredPosition.y + nameget.sizeDelta.y/2, -2f);
		descget.anchoredPosition3D = new Vector3(nameget.anchoredPosition3D.x, nameget.anchoredPosition3D.y - nameget.sizeDelta.y, -2f);
		priceget.anchoredPosition3D = new Vector3(buyrect.anchoredPosition3D.x, buyrect.anchoredPosition3D.y + (buyrect.sizeDelta.y) * 3, -2f);

		// The connecting message stays up until GetImages draws a page or ShowConnectionError
		// replaces it.
		string[] connectingMessage = connectingMessages[appholderdata.Language].Split(';');
		itemName.text = connectingMessage[0];
		itemDescription.text = connectingMessage[1];

		// Runs last because the image step may call ProceedPage, which needs the thumbnail, labels
		// and arrow positions set up above.
		readImages();
	}

	public void GoToScreen(string screenName)
	{
		if(!blockedScreen)
		{
			// The runtime labels live on the canvas, so they must be destroyed before UnloadScreen
			// or they would stay on the next screen.
			GameObject.Destroy(itemName.gameObject);
			GameObject.Destroy(itemDescription.gameObject);
			GameObject.Destroy(itemPrice.gameObject);

			audioholder.Play("MenuItem1");
			this.UnloadScreen();
			this.loadMethod(screenName);
		}
	}

	public void ClickBuyButton()
	{
		// Requires a successful list fetch and no open window. Setting blockedScreen first also
		// stops a second click from stacking windows.
		if(connectionSuccess && !blockedScreen)
		{			
			blockedScreen = true;

			windowConfirm = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/SettingsScreens/prf_confirm_buy"));
			windowConfirm.name = "window_confirm";
			RectTransform rectTrans = windowConfirm.GetComponent<RectTransform>();
			rectTrans.SetParent(appCanvas.transform);
			rectTrans.anchoredPosition3D = new Vector3(0.0f, 0.0f, -4);
			AddAspectRatio(windowConfirm);

			// Every descendant of the confirm window gets an aspect-ratio component, while the
			// root got its own on the line above.
			ResizeHierarchy(windowConfirm);

			Button bttnNoButton = GameObject.Find(windowConfirm.name + "/prf_button_no").GetComponent<Button>();
			bttnNoButton.onClick.AddListener(() => { CancelBuy();});

			Button bttnYesButton = GameObject.Find(windowConfirm.name + "/prf_button_yes").GetComponent<Button>();
			bttnYesButton.onClick.AddListener(() => { ConfirmBuy(); });

			Button bttnOkButton = GameObject.Find(windowConfirm.name + "/prf_button_ok").GetComponent<Button>();
			// The OK button closes the window in the same way as No. It is used only after an
			// extra-item purchase.
			bttnOkButton.onClick.AddListener(() => { CancelBuy(); });

			confirmWindowMessage = GameObject.Find(windowConfirm.name + "/txtConfirm").GetComponent<Text>();
			confirmWindowMessage.lineSpacing = 0.9f;

			rectYesBuy = bttnYesButton.GetComponent<RectTransform>();
			rectNoBuy = bttnNoButton.GetComponent<RectTransform>();
			rectOkBuy = bttnOkButton.GetComponent<RectTransform>();

			// The OK button is pushed 10000 units up, out of view, until ConfirmBuy brings it back
			// for extra items.
			rectOkBuy.anchoredPosition = new Vector2(rectOkBuy.anchoredPosition.x, rectOkBuy.anchoredPosition.y + 10000);

			string name = string.Empty;
			string price = string.Empty;
			// The name and price come from the current page of the selected category. The price is
			// formatted with decimal.ToString in the current culture.
			switch(selectedCategory)
			{
			case "stages":
				name = listStages[stagesPage].Name;
				price = listStages[stagesPage].Price.ToString();
				break;
			case "trains":
				name = listTrains[trainsPage].Name;
				price = listTrains[trainsPage].Price.ToString();
				break;
			case "extraItems":
				name = listExtraItems[extraItemsPage].Name;
				price = listExtraItems[extraItemsPage].Price.ToString();
				break;
			}

			Text confirmText = GameObject.Find(windowConfirm.name + "/txtConfirm").GetComponent<Text>();
			// {0} receives the item name and {1} the price.
			confirmText.text = string.Format(confirmMessages[appholderdata.Language], name, price);

		}
	}

	/// <summary>
	/// Recurses depth first, so the whole subtree below obj is covered but obj itself is not.
	/// </summary>
	void ResizeHierarchy(GameObject obj)
	{	
		foreach (Transform child in obj.transform)
		{
			AddAspectRatio(child.gameObject);
			ResizeHierarchy(child.gameObject);
		}
	}

	void ConfirmBuy()
	{

		// For stages and trains, OutputMessage is compared with "Item bought" right after
		// BuyNonConsumable returns. A match records the bundle URL, the subfolder ("skin" or
		// "train") and the file name, then invokes download. Any other result closes the window.
		switch(selectedCategory)
		{
		case "stages":
			purch.ItemName = listStages[stagesPage].IdentityWord;
			purch.BuyNonConsumable();
			if(purch.OutputMessage == "Item bought")
			{			
				bundleUrl = listStages[stagesPage].BundleURL;
				assetBundleSubDirectory = "skin";
				assetBundleName = listStages[stagesPage].IdentityWord;
				download();
			}
			else{CancelBuy();}
			break;
		case "trains":
			purch.ItemName = listTrains[trainsPage].IdentityWord;
			purch.BuyNonConsumable();
			if(purch.OutputMessage == "Item bought")
			{			
				bundleUrl = listTrains[trainsPage].BundleURL;
				assetBundleSubDirectory = "train";
				assetBundleName = listTrains[trainsPage].IdentityWord;
				download();
			}
			else{CancelBuy();}			
			break;
		case "extraItems":
			// Extra items are bought inline. Yes and No then move 10000 units up while OK moves
			// 10000 down to its original spot, so the only way out is OK, which calls CancelBuy.
			TryPurchase();
			rectYesBuy.anchoredPosition = new Vector2(rectYesBuy.anchoredPosition.x, rectYesBuy.anchoredPosition.y + 10000);
			rectNoBuy.anchoredPosition = new Vector2(rectNoBuy.anchoredPosition.x, rectNoBuy.anchoredPosition.y + 10000);
			rectOkBuy.anchoredPosition = new Vector2(rectOkBuy.anchoredPosition.x, rectOkBuy.anchoredPosition.y - 10000);

			break;
		}


	}

	/// <summary>
	/// Reached from No, from OK, from a failed purchase and at the end of DownloadStage. It always
	/// releases the screen lock.
	/// </summary>
	void CancelBuy()
	{
		GameObject.Destroy(windowConfirm);
		windowConfirm = null;
		blockedScreen = false;
	}

	protected List<ItemBuy> LoadFromShopXML(string xpathexpr)
	{
		List<ItemBuy> shopList = new List<ItemBuy>();
		
		if(!string.IsNullOrEmpty(www.text))
		{
			XmlDocument doc = new XmlDocument();
			// A null resolver stops the parser from fetching external resources such as DTDs.
			doc.XmlResolver = null;
			doc.LoadXml(www.text);

			XmlLoaded = true;
			
			XmlNodeList docNode = doc.DocumentElement.SelectNodes(xpathexpr);
			
			// Each item needs name, price, bundleurl, thumbnail and a description with at least
			// three children. If any is missing, SelectSingleNode returns null and the call
			// throws.
			foreach(XmlElement node in docNode)
			{
				ItemBuy itemBuy = new ItemBuy();
				// The category is taken from the parent element's id attribute.
				itemBuy.Category = node.ParentNode.Attributes["id"].Value;
				itemBuy.Name = node.SelectSingleNode("name").InnerText;
				// Invariant culture means "1.99" parses the same way whatever the device locale.
				itemBuy.Price = decimal.Parse(node.SelectSingleNode("price").InnerText, System.Globalization.CultureInfo.InvariantCulture);
				itemBuy.BundleURL = node.SelectSingleNode("bundleurl").InnerText;
				itemBuy.ThumbURL = node.SelectSingleNode("thumbnail").InnerText;		
				
				XmlNodeList description = node.SelectSingleNode("description").ChildNodes;
				
				// Escaped "\n" sequences in the XML become real line breaks. The children are
				// ordered English, Portuguese, Spanish, matching FillItemWindow's language switch.
				itemBuy.Description1 = description[0].InnerText.Replace("\\n","\n");
				itemBuy.Description2 = description[1].InnerText.Replace("\\n","\n");
				itemBuy.Description3 = description[2].InnerText.Replace("\\n","\n");
				// identityWord is optional and otherwise keeps ItemBuy's default.
				if(node.SelectSingleNode("identityWord")!=null)
				{
					itemBuy.IdentityWord = node.SelectSingleNode("identityWord").InnerText;
				}

				// screentext elements are kept in document order. DownloadStage reads the first
				// three as the names of a stage's three levels.
				XmlNodeList screenText = node.SelectNodes("screentext");
				if(screenText!= null && screenText.Count > 0)
				{
					itemBuy.screenText = new string[screenText.Count];
					for (int i = 0; i < screenText.Count; i++) 
					{
						itemBuy.screenText[i] = screenText[i].InnerText;
					}
				}

				shopList.Add(itemBuy);
			}
		}		
		
		return shopList;
	}
	

	/// <summary>
	/// Example: with three stages and stagesPage 1, advance 1 gives page 2, so showNext is 2 &lt;
	/// 2, which is false, and showPrevious is true. The flags are computed before FillItemWindow
	/// clamps the page.
	/// </summary>
	void ProceedPage(int advance)
	{
		if(connectionSuccess && !blockedScreen)
		{
			switch(selectedCategory)
			{
			case "stages":
				stagesPage = stagesPage + advance;
				showNext = stagesPage < (listStages.Count -1);
				showPrevious = stagesPage > 0;
				FillItemWindow(ref this.listStages, ref this.stagesPage);				
				break;
			case "trains":
				trainsPage = trainsPage + advance;
				showNext = trainsPage < listTrains.Count -1;
				showPrevious = trainsPage > 0;
				FillItemWindow(ref this.listTrains, ref this.trainsPage);				
				break;
			case "extraItems":
				extraItemsPage = extraItemsPage + advance;
				showNext = extraItemsPage < listExtraItems.Count-1;
				showPrevious = extraItemsPage > 0;
				FillItemWindow(ref this.listExtraItems, ref this.extraItemsPage);				
				break;
			}
		}
	}

	/// <summary>
	/// The page is passed by ref so that clamping writes back into the category's page field.
	/// </summary>
	void FillItemWindow(ref List<ItemBuy> list, ref int page)
	{		
		if(list.Count == 0)
		{
			itemThumb.texture = texComingSoon;
			string[] notItemsMessages = notItems[appholderdata.Language].Split(';');
			itemName.text = notItemsMessages[0];
			itemDescription.text = notItemsMessages[1];

			showNext = false;
			showPrevious = false;
			itemPrice.text = string.Empty;
		}
		else
		{
			// Clamps into [0, Count-1] so that a step past either end redraws the first or last
			// item.
			if(page < 0){page = 0;}
			if(page > list.Count -1){page = list.Count -1;}
			
			itemName.text = list[page].Name;
			// Any language other than the three codes leaves the previous description on screen.
			switch(appholderdata.Language)
			{
			case "ENG":
				itemDescription.text = list[page].Description1;
				break;
			case "POR":
				itemDescription.text = list[page].Description2;
				break;
			case "ESP":
				itemDescription.text = list[page].Description3;
				break;
			}
			itemPrice.text = list[page].Price.ToString();
			itemThumb.texture = list[page].Thumb;
		}
		
		float offsetNext = 0.0f;
		float offsetPrevious = 0.0f;
		if(!showNext)
		{
			// Moving 2000 units up hides the arrow. Otherwise it returns to the saved position.
			offsetNext = 2000.0f;
		}
		
		RectTransform txteNEXT = activeItems[4].GetComponent<RectTransform>();
		txteNEXT.anchoredPosition3D = new Vector3(originalNext.x, originalNext.y + offsetNext, txteNEXT.anchoredPosition3D.z);
		
		if(!showPrevious)
		{
			offsetPrevious = 2000.0f;
		}
		
		RectTransform txtePREV = activeItems[3].GetComponent<RectTransform>();
		txtePREV.anchoredPosition3D = new Vector3(originalPrevious.x, originalPrevious.y + offsetPrevious, txtePREV.anchoredPosition3D.z);
	}


	#region IAP
	//IAP VERSION

	public IEnumerator GetXmlServer()
	{
		// Skipped entirely once the XML has been parsed, apart from the final yield.
		if(!this.XmlLoaded)
		{
		float timeOut = 5.0f;

		if(www == null)
		{
			// An existing request is reused instead of starting a new one.
			www = new WWW(serverURL);
		}
		
		float timer = 0.0f;
		bool failed = false;

		// Each yield waits one frame, and Time.deltaTime accumulates toward the five-second limit.
		while(!www.isDone)
		{
			if (timer > timeOut) { 
				failed = true;
				break; 
			}
			timer += Time.deltaTime;
			yield return null;
		}		

		if(failed)
		{
			www.Dispose();
		}
		{				
			// A timeout or an empty body shows the connection error. Otherwise connectionSuccess
			// unlocks paging and buying.
			if(failed || string.IsNullOrEmpty(www.text))
			{
				ShowConnectionError();
			}
			else
			{
				connectionSuccess = true;
			}
		}

		}		
		yield return www;
	}

	/// <summary>
	/// Starts only if www still holds a non-empty response. www is then reassigned for each
	/// thumbnail, so afterwards it holds the last image request rather than the shop list.
	/// </summary>
	public IEnumerator GetImages()
	{
		if(!string.IsNullOrEmpty(www.text))
		{
			float timeOut = 5.0f;
			
			bool imgFail = false;
			
			foreach(ItemBuy ib in listStages)
			{
				www = new WWW(ib.ThumbURL);

				float imgTimer = 0.0f;

				// Same per-frame timeout as the list fetch, applied to each image separately.
				while(!www.isDone)
				{

					if (imgTimer > timeOut) { 
						imgFail = true;
						break; 
					}
					imgTimer += Time.deltaTime;
					yield return null;
				}				

				// A timed-out request is disposed and its item keeps no thumbnail, but the loop
				// goes on to the next item.
				if(!www.isDone)
				{
					www.Dispose();
					yield return www;
					continue;
				}
				{	
					ib.Thumb = www.texture;				
				}
			}		


			foreach(ItemBuy ib in listTrains)
			{
				www = new WWW(ib.ThumbURL.Replace("zombie.png", "ghosttrain.png"));
				
				float imgTimer = 0.0f;
				
				while(!www.isDone)
				{
					
					
					if (imgTimer > timeOut) { 
						imgFail = true;
						break; 
					}
					imgTimer += Time.deltaTime;
					yield return null;
				}
				
				if(!www.isDone)
				{
					www.Dispose();
					yield return www;
					continue;
				}
				{
					ib.Thumb = www.texture;					
				}

			}



			foreach(ItemBuy ib in listExtraItems)
			{
				www = new WWW(ib.ThumbURL);				
				float imgTimer = 0.0f;
				
				while(!www.isDone)
				{					
					
					if (imgTimer > timeOut) { 
						imgFail = true;
						break; 
					}
					imgTimer += Time.deltaTime;
					yield return null;
				}		
				
				if(!www.isDone)
				{
					www.Dispose();
					yield return www;
					continue;
				}
				{	
					ib.Thumb = www.texture;
				}
				
			}

			// Only if no thumbnail timed out does the image tint become opaque white and the first
			// page get drawn. Otherwise the connection error replaces the connecting message.
			if(!imgFail)
			{
				if(itemThumb != null)
				{
					itemThumb.color = new Color(1,1,1,1);
				}

				//todos os items tem a imagem baixada
				ProceedPage(0);
			}
			else
			{
				ShowConnectionError();
			}

		}
	}

	void ShowConnectionError()
	{
		// Splits the failure message into a title and a body at ';'.
		string[] connectionFailMessage = connectionFailMessages[appholderdata.Language].Split(';');
		itemName.text = connectionFailMessage[0];
		itemDescription.text = connectionFailMessage[1];
	}

	public IEnumerator DownloadStage()
	{
		string errorMessage = string.Empty;
		// A local request for bundleUrl. Yielding on it waits until the download finishes.
		using (WWW www = new WWW(bundleUrl))
		{
			yield return www;
			
			// An error marks the result, but the bundle is still read, and the final save is
			// skipped.
			if (www.error != null)
			{
				errorMessage = "Error";
			}
			
			AssetBundle bundle = www.assetBundle;
			
			
			if(bundle != null)
			{	
				// The bundle is cached at persistentDataPath/subfolder/name, with the folder
				// created on first use.
				string dirPath = Application.persistentDataPath + "/" + assetBundleSubDirectory;
				if(!Directory.Exists(dirPath))
				{
					Directory.CreateDirectory(dirPath);
				}

				string cachedAssetBundle = dirPath + "/" + assetBundleName;
				
				// A name that resolves outside the subfolder, such as "../x", is not written and
				// counts as an error.
				if(IsInsideFolder(dirPath, cachedAssetBundle))
				{
					FileStream cache = new FileStream(cachedAssetBundle, FileMode.Create);
					// Writes bytesDownloaded bytes from the start of the response.
					cache.Write(www.bytes, 0, www.bytesDownloaded);
					cache.Close();
				}
				else
				{
					errorMessage = "Error";
				}
			}

			//salvar fase no PlayerPrefs
			//Construir o List de LevelContent
			List<LevelContent> levels = new List<LevelContent>();
			switch(selectedCategory)
			{
			case "stages":

				// A stage yields three unlocked levels named by screenText[0..2]. A name like
				// "Ghost Rain" gives mapText "Stage_GhostRain_1" and screenshot
				// "thumb_GhostRain_1", with suffixes 1 to 3. Trains add no levels.
				levels.Add(new LevelContent
				{
					descritiveName = listStages[stagesPage].screenText[0],
					identityWord = listStages[stagesPage].IdentityWord,
					mapText = "Stage_" + listStages[stagesPage].Name.Replace(" ", string.Empty) + "_1",
					locked = false,
					screenshot = "thumb_" + listStages[stagesPage].Name.Replace(" ", string.Empty) + "_1",
					star1 = false,
					star2 = false,
					star3 = false
				});

				levels.Add(new LevelContent
				{
					descritiveName = listStages[stagesPage].screenText[1],
					identityWord = listStages[stagesPage].IdentityWord,
					mapText = "Stage_" + listStages[stagesPage].Name.Replace(" ", string.Empty) + "_2",
					locked = false,
					screenshot = "thumb_" + listStages[stagesPage].Name.Replace(" ", string.Empty) + "_2",
					star1 = false,
					star2 = false,
					star3 = false
				});

				levels.Add(new LevelContent
				{
					descritiveName = listStages[stagesPage].screenText[2],
					identityWord = listStages[stagesPage].IdentityWord,
					mapText = "Stage_" + listStages[stagesPage].Name.Replace(" ", string.Empty) + "_3",
					locked = false,
					screenshot = "thumb_" + listStages[stagesPage].Name.Replace(" ", string.Empty) + "_3",
					star1 = false,
					star2 = false,
					star3 = false
				});

				break;
			case "trains":
				break;
			}

			//Salvar PlayerPrefs
			if(bundle != null && errorMessage == string.Empty)
			{
				PlayerPrefsManager pp = new PlayerPrefsManager();
				pp.AddLevel(levels);
				appholderdata.levelContent.AddRange(levels);
			}
		}
		// The window closes and the screen unlocks once the download coroutine reaches this point.
		CancelBuy();
	}

	private static bool IsInsideFolder(string folder, string path)
	{
		// Adding one trailing separator stops "/data/skin" from matching "/data/skinX/a".
		// Requiring a strictly longer path rejects the folder itself.
		string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string full = Path.GetFullPath(path);
		return full.Length > baseFull.Length && full.StartsWith(baseFull, StringComparison.Ordinal);
	}

	bool BuyInfiniteCharcoal()
	{
		bool isSucess = false;
		Purchaser.kProductIDNonConsumable = "infinitecoal";
		purch.BuyNonConsumable();
		return isSucess;
	}

	/// <summary>
	/// Buys the fixed product "infinitecoal". On the "Item bought" result it saves "true" under
	/// that PlayerPrefs key, sets the in-memory flag and shows the success text in the confirm
	/// window. Any other result closes the window.
	/// </summary>
	void TryPurchase()
	{

		try
		{
			purch.ItemName = "infinitecoal";
			purch.BuyNonConsumable();
			if(purch.OutputMessage == "Item bought")
			{
				PlayerPrefs.SetString("infinitecoal", "true");
				appholderdata.InfiniteCoal = true;
				if(confirmWindowMessage != null)
				{
					confirmWindowMessage.text = purchaseSucceeded[appholderdata.Language];
 				}				
			}
			else
			{
				CancelBuy();
			}
		}
		catch (UnityException ue) 
		{
			// Each handler writes the exception message, or the inner message plus
			// persistentDataPath, into the canvas's ErrorMessage text. Moving that text to last
			// sibling draws it on top. The general catch must stay after the more specific ones.
			Text errorMessage = GameObject.Find(appCanvas.name + "/ErrorMessage").GetComponent<Text>();
			if(ue.InnerException == null)
			{ errorMessage.text = ue.Message;}
			else
			{errorMessage.text = ue.InnerException.Message + "\n\n\n" + Application.persistentDataPath;}
			GameObject.Find(appCanvas.name + "/ErrorMessage").transform.SetAsLastSibling();
		}		
		
		catch (AndroidJavaException ajex) 
		{
			Text errorMessage = GameObject.Find(appCanvas.name + "/ErrorMessage").GetComponent<Text>();
			if(ajex.InnerException == null)
			{ errorMessage.text = ajex.Message;}
			else
			{errorMessage.text = ajex.InnerException.Message + "\n\n\n" + Application.persistentDataPath;}
			GameObject.Find(appCanvas.name + "/ErrorMessage").transform.SetAsLastSibling();
		}		
		
		catch (Exception ex) 
		{
			Text errorMessage = GameObject.Find(appCanvas.name + "/ErrorMessage").GetComponent<Text>();
			if(ex.InnerException == null)
			{ errorMessage.text = ex.Message;}
			else
			{errorMessage.text = ex.InnerException.Message + "\n\n\n" + Application.persistentDataPath;}
			GameObject.Find(appCanvas.name + "/ErrorMessage").transform.SetAsLastSibling();
		} 
	}
	#endregion
}
