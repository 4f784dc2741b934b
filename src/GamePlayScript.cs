/*
 * Runs one level of a side-scrolling train game in Unity. On Start it loads the skin and item
 * asset bundles, builds the stage through StageLoader, gathers the HUD images, hides the control
 * buttons and sets the time scale to 2. Once an ad has been shown and closed, FixedUpdate starts a
 * one-time countdown that restores the buttons and sets CanPlay, after which player input drives
 * the CarController. Each frame, Update records the train's path so two wagons can trail it,
 * redraws the HUD digits from texture lookups and burns coal. Update also watches for a stall of
 * 15 seconds, which sets Lost. The public methods add score and coal, move or launch the train,
 * and finish the stage, which unlocks and loads the next level or returns to the Settings scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Vehicles.Car;
using System;

public class GamePlayScript : MonoBehaviour
{
    #region

    private StageLoader stgld;
    private AssetBundleManager assetBundleManager;
    /// <summary>
    /// GUI textures keyed by asset name, such as dig_0 to dig_9, ctdown_1 to ctdown_3 and
    /// level_complete_ plus a language; Add throws if two images share a name.
    /// </summary>
    private Dictionary<string, Texture2D> guiTextures;
    private Dictionary<string, GameObject> guiElements;
    private Dictionary<string, RawImage> raws;
    /// <summary>
    /// Read by ChangeDangerCountdownGraphic at indices 0 to 10, in the order Resources.LoadAll
    /// returns them.
    /// </summary>
    private List<Texture2D> dangerCountdownTextures;
    private AppHolderData appHlData;
    private AudioHolder audioholder;
    private string bgmName;
    /// <summary>
    /// Appended to level_complete_ to pick the end-of-level image, so a texture must exist for
    /// every language value used.
    /// </summary>
    public string language;
    public bool wagonEnabled;


    public GameObject train;
    /// <summary>
    /// Spacing from train to first wagon and from first to second wagon, scaled by the cosine of
    /// the train's pitch and never below minDist; see Update.
    /// </summary>
    public float wagon1_dist;
    public float wagon2_dist;
    public float minDist;
    private Transform train_t;
    private Transform wagon1_t;
    private Transform wagon2_t;
    public bool PlayHorn { get; set; }
    public StageLoader StgLdr
    {
        get { return stgld; }
    }

    /// <summary>
    /// Path history: index 0 holds the latest forward-most train x, y and pitch, and older samples
    /// shift toward index 999.
    /// </summary>
    private float[] pX = new float[1000];
    private float[] pY = new float[1000];
    private float[] rot = new float[1000];

    private GameObject[] timeCount;
    private RawImage[] timeDigits;
    private RawImage[] scoreDigits;
    private RawImage[] coalDigits;
    private RawImage[] starDigits;
    private RawImage[] mailbagDigits;
    private int countDownIndex;
    /// <summary>
    /// Cleared by the first CountDown run, so the countdown body runs only once although
    /// FixedUpdate starts the coroutine on every step.
    /// </summary>
    private bool callCountdown;

    public int score;
    public float coal;
    public int stars;
    public int mailbags;
    /// <summary>
    /// Pending coal added by spendCoal and drained by useCoal at the fast rate before the other
    /// burn rates apply.
    /// </summary>
    float coalToSpend;
    bool isAccelerating;
    bool infiniteCoal;

    /// <summary>
    /// Burn rates in coal per scaled second; at timeScale 2 each burns twice as much per real
    /// second.
    /// </summary>
    public float coalSpendigSlow = 1f;
    public float coalSpendigMedium = 2f;
    public float coalSpendigFast = 3f;
    /// <summary>
    /// Time.time when the clock starts; CountDown resets it when play begins, so the countdown
    /// itself is not timed.
    /// </summary>
    private float t0;
    private float endTime;
    /// <summary>
    /// Once true, the clock stops and score, coal, jumps and teleports are ignored.
    /// </summary>
    public bool endOfLevel;

    /// <summary>
    /// False until the countdown ends and again after a stall; it gates input in FixedUpdate and
    /// path tracking and HUD updates in Update.
    /// </summary>
    public bool CanPlay { get; set; }
    public bool CanMove { get; set; }

    private CarController m_Car; // the car controller we want to use

    public AudioHolder AudHolder { get { return audioholder; } }

    #endregion


    #region ElementSystem
    public bool lost;
    bool gameoverVisible;
    public bool Lost
    {
        get { return lost; }
        // Only the first change to true shows the overlay, since gameoverVisible stays set;
        // setting false just stores the flag. The overlay fades from 0.01 to full alpha over 2
        // scaled seconds, and the menu and restart buttons are moved last so they draw on top. The
        // music stops, EndGameOver later sends the game to the menu, and the train's rigidbody is
        // frozen in place.
        set
        {
            if (guiElements["gameOver"] != null && value == true && !gameoverVisible)
            {
                gameoverVisible = true;
                guiElements["gameOver"].SetActive(true);
                raws["gameOver"].canvasRenderer.SetAlpha(0.01f);
                raws["gameOver"].CrossFadeAlpha(1f, 2f, false);
                guiElements["menu"].transform.SetAsLastSibling();
                guiElements["restart"].transform.SetAsLastSibling();
                AudHolder.PlayStopBGM(false);
                AudHolder.Play("GameOver");
                StartCoroutine("EndGameOver");
                Rigidbody rb = train.GetComponent<Rigidbody>();
                RigidbodyConstraints rbc = RigidbodyConstraints.FreezePosition |
                      RigidbodyConstraints.FreezeRotation;
                rb.constraints = rbc;
            }
            lost = value;
        }
    }


    public int Score
    {
        get { return score; }
        set { score = value; }
    }

    /// <summary>
    /// Treats the first loaded audio clip whose name is not one of the effect names below as the
    /// level music; returns null when nothing is loaded or only effects are. The clip order from
    /// LoadByType decides which clip wins.
    /// </summary>
    public string GetBGMName(AssetBundleManager abm)
    {
        string ret = null;
        List<AudioClip> lac = abm.LoadByType<AudioClip>(string.Empty);
        List<string> excludeBGMNames = new List<string>
        {
            "Countdown1",
            "Countdown2",
            "Countdown3",
            "dangerClock",
            "GameOver",
            "hitcow",
            "horn",
            "jumpstart",
            "landing",
            "landing_short",
            "LocomotiveFast",
            "LocomotiveFastPlus",
            "LocomotiveForward",
            "MenuItem1",
            "charcoal",
            "star",
            "mailbag",
            "coin",
            "moo"
        };
        if (lac != null && lac.Count > 0)
        {
            for (int i = 0; i < lac.Count; i++)
            {
                if (!excludeBGMNames.Contains(lac[i].name))
                {
                    ret = lac[i].name;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Loads the selected skin bundle and then the four item bundles, each followed by
    /// LoadAllFromBundle. GetBGMName runs before the item bundles load. The same manager is later
    /// handed to StageLoader and AudioHolder.OrganizeAudios, so Start must call this first.
    /// </summary>
    public void LoadAssetBundles(string bundleName)
    {
        assetBundleManager = new AssetBundleManager();
        assetBundleManager.Load("skin/" + appHlData.SelectedMapSkin);
        assetBundleManager.LoadAllFromBundle();
        bgmName = GetBGMName(assetBundleManager);
        assetBundleManager.Load("items/coin_a");
        assetBundleManager.LoadAllFromBundle();
        assetBundleManager.Load("items/charcoal");
        assetBundleManager.LoadAllFromBundle();
        assetBundleManager.Load("items/mailbag");
        assetBundleManager.LoadAllFromBundle();
        assetBundleManager.Load("items/star_a");
        assetBundleManager.LoadAllFromBundle();
    }

    private void LoadImageResources()
    {
        guiTextures = new Dictionary<string, Texture2D>();
        Texture2D[] texs = Resources.LoadAll<Texture2D>("Images/GamePlayGui");
        foreach (var tex in texs)
        {
            guiTextures.Add(tex.name, tex);
        }

        dangerCountdownTextures = new List<Texture2D>();
        Texture2D[] texsDanger = Resources.LoadAll<Texture2D>("Images/DangerCountdown");
        foreach (var tex in texsDanger)
        {
            dangerCountdownTextures.Add(tex);
        }

        // Each array keeps the child order of its parent with icons and separators filtered out,
        // and the update methods index it by digit position, so the hierarchy order fixes which
        // digit shows where.
        scoreDigits = GetChildRaws("GameInfo/score", "score_icon;score_comma");
        coalDigits = GetChildRaws("GameInfo/coal", "coal_icon");
        timeDigits = GetChildRaws("GameInfo/time", "time_icon;time_dot;time_colon");
        starDigits = GetChildRaws("GameInfo/star_count", "star_count_icon");
        mailbagDigits = GetChildRaws("GameInfo/mailbag_count", "mailbag_count_icon");
    }

    /// <summary>
    /// Returns the RawImage of each child of the named object whose name is not in the
    /// semicolon-separated list, in child order; for example, "coal_icon" leaves only the coal
    /// digits. A missing parent yields an empty array.
    /// </summary>
    private RawImage[] GetChildRaws(string parentname, string exc)
    {
        string[] excludeNames = exc.Split(';');
        List<string> excludeList = new List<string>();
        foreach (string name in excludeNames)
        {
            excludeList.Add(name);
        }
        GameObject parentGo = GameObject.Find(parentname);
        List<RawImage> ret = new List<RawImage>();
        if (parentGo != null)
        {
            for (int i = 0; i < parentGo.transform.childCount; i++)
            {
                GameObject go = parentGo.transform.GetChild(i).gameObject;
                if (!excludeList.Contains(go.name))
                {
                    ret.Add(go.GetComponent<RawImage>());
                }
            }
        }
        RawImage[] retArr = new RawImage[ret.Count];
        if (ret != null && ret.Count > 0)
        {
            for (int i = 0; i < ret.Count; i++)
            {
                retArr[i] = ret[i];
            }
        }
        return retArr;
    }

    /// <summary>
    /// Merges the children of CarTiltControls and GameInfo into one name-keyed map, so child names
    /// must be unique across both parents or Add throws. The four RawImages cached next must exist
    /// as children. The danger graphic starts fully transparent, the game-over image nearly
    /// transparent and inactive, and the level-complete image disabled.
    /// </summary>
    private void LoadGuiElements()
    {
        guiElements = new Dictionary<string, GameObject>();

        GameObject controls = GameObject.Find("CarTiltControls");
        for (int i = 0; i < controls.transform.childCount; i++)
        {
            GameObject go = controls.transform.GetChild(i).gameObject;
            guiElements.Add(go.name, go);
        }

        GameObject gameInfo = GameObject.Find("GameInfo");
        for (int i = 0; i < gameInfo.transform.childCount; i++)
        {
            GameObject go = gameInfo.transform.GetChild(i).gameObject;
            guiElements.Add(go.name, go);
        }
        raws = new Dictionary<string, RawImage>();
        raws.Add("gameOver", guiElements["gameOver"].GetComponent<RawImage>());
        raws.Add("dangerCountdown", guiElements["dangerCountdown"].GetComponent<RawImage>());
        raws.Add("rawCountdown", guiElements["rawCountdown"].GetComponent<RawImage>());
        raws.Add("endoflevel", guiElements["endoflevel"].GetComponent<RawImage>());

        raws["dangerCountdown"].color = new Color(1f, 1f, 1f, 0f);
        raws["gameOver"].canvasRenderer.SetAlpha(0.01f);
        raws["endoflevel"].enabled = false;
        guiElements["gameOver"].SetActive(false);
    }
    #endregion

    #region Ad
    bool adPlayed;
    private AdsScript advert;
    /// <summary>
    /// Called every frame from Update, but shows the ad only once per scene because adPlayed stays
    /// true; FixedUpdate waits until the ad is no longer showing.
    /// </summary>
    private void ShowAd()
    {
        if (!adPlayed)
        {
            adPlayed = true;
            advert.ShowAd();
        }
    }

    #endregion
    #region Main
    GameObject recapMenu;
    private Vector3 reloadButtonPos;
    private Vector3 menuButtonPos;
    private Vector3 advanceButtonPos;
    private Vector3 jumpButtonPos;
    private Vector3 whistleButtonPos;
    private GameObject reloadButton;
    private GameObject menuButton;
    private GameObject advanceButton;
    private GameObject jumpButton;
    private GameObject whistleButton;
    /// <summary>
    /// Order matters here: the app data holder must exist before the bundles load, and the bundle
    /// manager must be filled before StageLoader and AudioHolder use it. The object tagged Player
    /// must carry CarKeeper and CarController.
    /// </summary>
    void Start()
    {
        GameObject agp = GameObject.FindGameObjectWithTag("GameController");
        adPlayed = false;
        advert = new AdsScript();
        // When no holder is found by tag, one is created and then looked up again.
        if (agp == null)
        {
            AppHolderData.CreateNew();
            agp = GameObject.FindGameObjectWithTag("GameController");
        }
        appHlData = agp.GetComponent<AppHolderData>();
        
        LoadAssetBundles(appHlData.SelectedMapSkin);
        LoadImageResources();
        LoadGuiElements();
        infiniteCoal = VerifyInfiniteCoal();

        stgld = new StageLoader(10, appHlData.SelectedMapSkin, assetBundleManager);
        stgld.Load(appHlData.SelectedLevelMap);
        stgld.CreateFinishTrigger = false;
        stgld.Construct(print);
        stgld.CreateFinishTrigger = true;
        stgld.Construct(print);

        stgld.Construct(print);
        stgld.CreateItems();
        score = 0;
        stars = 0;
        mailbags = 0;
        coalToSpend = 0;
        isAccelerating = false;
        t0 = Time.time;
        train = GameObject.FindGameObjectWithTag("Player");
        CanPlay = false;
        CanMove = true;
        menuBack = false;
        gameoverVisible = false;
        appHlData.audioListn.enabled = true;
        language = appHlData.Language;
        GameObject agha = GameObject.FindGameObjectWithTag("AudioHolder");
        audioholder = agha != null ? agha.GetComponent<AudioHolder>() : null;
        audioholder.OrganizeAudios(assetBundleManager);
        SelectTrain();
        train_t = train.transform;
        wagon1_t = train.GetComponent<CarKeeper>().wagon1.transform;
        wagon2_t = train.GetComponent<CarKeeper>().wagon2.transform;
        // Game time runs at double speed. The clock halves Time.time differences so that it shows
        // roughly real seconds, and WaitForSeconds delays use scaled time, so they pass twice as
        // fast in real time.
        Time.timeScale = 2;
        m_Car = train.GetComponent<CarController>();
        callCountdown = true;
        // Every AudioSource under the Train object is registered with the audio holder.
        AudioSource[] audsrc = GameObject.Find("Train").GetComponentsInChildren<AudioSource>();
        foreach (var aud in audsrc)
        {
            audioholder.AddExternal(aud, string.Empty);
        }
        audioholder.BGMName = bgmName;
        LoadingScreen lsc = appHlData.GetComponent<LoadingScreen>();
        lsc.IsLoading = false;

        reloadButton = GameObject.Find("GameInfo/restart");
        menuButton = GameObject.Find("GameInfo/menu");
        advanceButton = GameObject.Find("CarTiltControls/Accelerator");
        jumpButton = GameObject.Find("CarTiltControls/Brake");
        whistleButton = GameObject.Find("CarTiltControls/Horn");

        RectTransform rtRst = reloadButton.GetComponent<RectTransform>();
        RectTransform rtMnu = menuButton.GetComponent<RectTransform>();
        RectTransform rtAdv = advanceButton.GetComponent<RectTransform>();
        RectTransform rtJmp = jumpButton.GetComponent<RectTransform>();
        RectTransform rtWst = whistleButton.GetComponent<RectTransform>();

        reloadButtonPos = rtRst.anchoredPosition3D;
        menuButtonPos = rtMnu.anchoredPosition3D;
        advanceButtonPos = rtAdv.anchoredPosition3D;
        jumpButtonPos = rtJmp.anchoredPosition3D;
        whistleButtonPos = rtWst.anchoredPosition3D;

        // The five buttons are parked off screen until CountDown restores the positions saved
        // above.
        rtRst.anchoredPosition3D = new Vector3(10000, 10000, 0);
        rtMnu.anchoredPosition3D = new Vector3(10000, 10000, 0);
        rtAdv.anchoredPosition3D = new Vector3(10000, 10000, 0);
        rtJmp.anchoredPosition3D = new Vector3(10000, 10000, 0);
        rtWst.anchoredPosition3D = new Vector3(10000, 10000, 0);
    }

    /// <summary>
    /// Nothing happens until the ad has been shown and closed. StartCoroutine(CountDown()) runs on
    /// every step, but once callCountdown is false the later coroutines end at once.
    /// </summary>
    void FixedUpdate()
    {
        if (!advert.IsShowing() && adPlayed)
        {
            StartCoroutine(CountDown());
            float v = 0f, h = 0f, handbrake = 0f;
            if (CanPlay)
            {
                h = CrossPlatformInputManager.GetAxis("Horizontal");
                v = CrossPlatformInputManager.GetAxis("Vertical");
            }
            try
            {
                if (CanMove)
                {
                    // Vertical input is passed as both the accelerate and the footbrake value,
                    // with handbrake fixed at 0; without CanPlay both axes stay 0, so the car
                    // idles.
                    m_Car.Move(h, v, v, handbrake);
                }
                else
                {
                    m_Car.BlockUnblockGameobject(false);
                }
                // menuBack is set by EndGameOver, and the scene change happens here on the next
                // physics step.
                if (menuBack)
                {
                    menuBack = false;
                    goToMenu();
                }
            }
            catch (Exception e)
            {
                print(e.Message + "----" + e.TargetSite.Name + "-----" + e.TargetSite.GetMethodBody().ToString());
            }
        }
    }
    bool menuBack;
    private float maxX;
    /// <summary>
    /// Real-clock time of the last new maximum x. DateTime.Now ignores Time.timeScale, so the stall
    /// limit is measured in real seconds.
    /// </summary>
    DateTime maxPointTime = DateTime.Now;
    void Update()
    {        
        ShowAd();
        if (CanPlay)
        {            
            // A stall of more than 15 real seconds ends the run: Lost shows the game-over overlay,
            // and the car is blocked.
            if (Passed15SamePoint())
            {
                CanPlay = false;
                Lost = true;
                m_Car.BlockUnblockGameobject(false);
            }
            float t_x = train_t.position.x;
            float t_y = train_t.position.y;
            float t_z = train_t.position.z;
            float t_rot = train_t.rotation.eulerAngles.x;
            // A sample is recorded only when the train passes its latest stored x, so moving back
            // or standing still adds nothing; each new sample shifts all 1000 entries by one.
            if (t_x > pX[0])
            {
                for (int i = pX.Length - 1; i > 0; i--)
                {
                    pX[i] = pX[i - 1];
                    pY[i] = pY[i - 1];
                    rot[i] = rot[i - 1];
                }
                pX[0] = t_x;
                pY[0] = t_y;
                rot[0] = t_rot;
            }
            // The horizontal gap to the first wagon is wagon1_dist times the cosine of the pitch,
            // but at least minDist. For example, a pitch of 60 with wagon1_dist 4 gives 4 × 0.5 =
            // 2, and with minDist 3 the gap becomes 3.
            float dif2 = Mathf.Cos((Mathf.PI) * (t_rot / 180)) * wagon1_dist;
            if (dif2 < minDist)
            {
                dif2 = minDist;
            }
            float w1_x = t_x - dif2;
            dif2 = Mathf.Cos((Mathf.PI) * (t_rot / 180)) * wagon2_dist;
            if (dif2 < minDist)
            {
                dif2 = minDist;
            }
            float w2_x = w1_x - dif2;
            // The wagons keep the train's z but take y and pitch from the stored sample whose x is
            // closest, so each one follows the height and slope the train had at that point.
            int lc_index = getIndex(w1_x);
            float w1_y = pY[lc_index];
            float w1_z = t_z;
            float w1_rot = rot[lc_index];
            lc_index = getIndex(w2_x);
            float w2_y = pY[lc_index];
            float w2_z = t_z;
            float w2_rot = rot[lc_index];
            
            if (wagonEnabled)
            {
                wagon1_t.position = new Vector3(w1_x, w1_y, w1_z);
                wagon1_t.rotation = Quaternion.Euler(w1_rot - 90, 90, -90);

                wagon2_t.position = new Vector3(w2_x, w2_y, w2_z);
                wagon2_t.rotation = Quaternion.Euler(w2_rot - 90, 90, -90);
            }
            updateClock();
            updateScore();
            updateStars();
            updateMailbags();
            updateCoal();
            // Holding Space calls HonkTheHorn every frame, which does not restart a horn clip that
            // is still playing.
            if (Input.GetKey(KeyCode.Space))
            {
                PlayHorn = true;
                PlayHornTS = Time.time;
                HonkTheHorn();
            }
            // PlayHorn stays true while the horn clip plays; with audio inactive, it stays true
            // for 0.5 scaled seconds after the last honk.
            if (audioholder.Active)
            {
                if (!audioholder.IsPlaying("horn"))
                {
                    PlayHorn = false;
                }
            }
            else if ((Time.time - PlayHornTS) >= 0.5)
            {
                PlayHorn = false;
            }
        }
    }

    private float PlayHornTS;

    /// <summary>
    /// Marks the horn as playing, then starts the horn clip and the level music, each only if it is
    /// not already playing.
    /// </summary>
    public void HonkTheHorn()
    {
        PlayHorn = true;
        PlayHornTS = Time.time;
        if (!audioholder.IsPlaying("horn"))
        {
            audioholder.Play("horn");
        }
        if (!audioholder.IsPlaying(bgmName))
        {
            audioholder.Play(bgmName);
        }
    }

    /// <summary>
    /// Scans all 1000 stored x values for the one nearest x. On ties the lowest index wins, because
    /// only a strictly smaller distance replaces it. Before any sample is stored, every entry is 0,
    /// so index 0 is returned.
    /// </summary>
    private int getIndex(float x)
    {
        int ret = 0;
        int i;
        float dt = Mathf.Abs(x - pX[0]), dt2;
        dt2 = dt;
        for (i = 0; i < pX.Length; i++)
        {
            dt = Mathf.Abs(x - pX[i]);
            if (dt < dt2)
            {
                ret = i;
                dt2 = dt;
            }
        }
        return ret;
    }

    public void ProccessMap()
    {
        stgld.DestroyAndTranspose();
        stgld.Construct(print);
    }
    #endregion

    #region Actions

    /// <summary>
    /// Slows time to 0.25 for the end-of-level image and freezes the clock at endTime. It then
    /// unlocks the next level unless this is the last one, always gives the first star, and gives
    /// the second when stars equals TotalStars. The third star comes when the halved elapsed time
    /// is at most TimeByTile; for example, 60 scaled seconds gives 30, which qualifies if
    /// TimeByTile is 30 or more. Progress is saved before the delayed move on, because the
    /// coroutine yields first.
    /// </summary>
    public void FinishStage()
    {
        Debug.Log("Language: " + language);
        Time.timeScale = 0.25f;
        // Throws if guiTextures holds no level_complete_ texture for the current language.
        raws["endoflevel"].texture = guiTextures["level_complete_" + language];
        raws["endoflevel"].enabled = true;
        endOfLevel = true;
        endTime = Time.time;

        if (appHlData.actualLevelIndex < appHlData.levelContent.Count - 1)
        {
            appHlData.levelContent[appHlData.actualLevelIndex + 1].locked = false;
        }
        appHlData.levelContent[appHlData.actualLevelIndex].star1 = true;
        if (stars == stgld.TotalStars)
        {
            appHlData.levelContent[appHlData.actualLevelIndex].star2 = true;
        }
        if ((endTime - t0) / 2f <= (stgld.TimeByTile))
        {
            appHlData.levelContent[appHlData.actualLevelIndex].star3 = true;
        }
        StartCoroutine(delayBeforeLevelSelection());
        appHlData.SavePlayerPrefs();
    }

    private IEnumerator delayBeforeLevelSelection()
    {
        // At timeScale 0.25 this 2.5-second wait lasts 10 real seconds, and the scale is set back
        // to 2 before the next scene loads.
        yield return new WaitForSeconds(2.5f);
        Time.timeScale = 2f;
        GoToLevel();
    }

    private void GoToLevel()
    {
        // After the last level, or before a locked one, the game goes back to the menu.
        if (appHlData.actualLevelIndex < appHlData.levelContent.Count - 1 && !appHlData.levelContent[appHlData.actualLevelIndex + 1].locked)
        {
            appHlData.SelectedLevelMap = appHlData.levelContent[appHlData.actualLevelIndex + 1].mapText;
            appHlData.SelectedMapSkin = appHlData.levelContent[appHlData.actualLevelIndex + 1].identityWord;
            if (appHlData.actualLevelIndex < appHlData.levelContent.Count - 1)
            {
                appHlData.actualLevelIndex++;
            }
            // Keeps the app data holder alive through the scene load, so the next level reads the
            // new selections.
            DontDestroyOnLoad(appHlData);
            GameObject.Find("GameInfo").GetComponent<LoadingScreen>().IsLoading = true;
            SceneManager.LoadSceneAsync("GamePlay");
        }
        else
        {
            goToMenu();
        }
    }

    /// <summary>
    /// Shows half the scaled time since t0, capped at 5999.99 so it fits 99:59.99. For example,
    /// tick 125.5 gives 2 minutes, 5 seconds and 50 hundredths, written from index 0 (hundredths
    /// units) up to index 5 (minutes tens). The minutes tens digit is hidden below ten minutes.
    /// </summary>
    public void updateClock()
    {
        float tick;
        float mxClock = 5999.99f;
        if (endOfLevel)
        {
            tick = (endTime - t0) / 2;
        }
        else
        {
            tick = (Time.time - t0) / 2;
        }
        if (tick > mxClock)
        {
            tick = mxClock;
        }
        float tickSegments = Mathf.Floor(tick);
        int minutes = (int)Mathf.Floor(tickSegments / 60f);
        int seconds = (int)Mathf.Floor(tickSegments % 60);
        int centsOfSec = (int)Mathf.Floor((tick - tickSegments) * 100);
        timeDigits[0].texture = Digits(centsOfSec % 10);
        timeDigits[1].texture = Digits(centsOfSec / 10);
        timeDigits[2].texture = Digits(seconds % 10);
        timeDigits[3].texture = Digits(seconds / 10);
        timeDigits[4].texture = Digits(minutes % 10);
        timeDigits[5].texture = Digits(minutes / 10);
        if (minutes >= 10)
        {
            timeDigits[5].enabled = true;
        }
        else
        {
            timeDigits[5].enabled = false;
        }
    }

    /// <summary>
    /// Six digits, with index 0 the most significant, so 1234 shows as 001234; the score wraps at
    /// 1,000,000.
    /// </summary>
    public void updateScore()
    {
        scoreDigits[5].texture = Digits(score % 10);
        scoreDigits[4].texture = Digits((score % 100) / 10);
        scoreDigits[3].texture = Digits((score % 1000) / 100);
        scoreDigits[2].texture = Digits((score % 10000) / 1000);
        scoreDigits[1].texture = Digits((score % 100000) / 10000);
        scoreDigits[0].texture = Digits((score % 1000000) / 100000);
    }

    /// <summary>
    /// Burns coal first, then shows the floored value in three digits with index 0 as the units,
    /// the reverse of the score order; 57.8 shows as 057.
    /// </summary>
    public void updateCoal()
    {
        useCoal();
        int value = Mathf.FloorToInt(coal);
        coalDigits[0].texture = Digits(value % 10);
        coalDigits[1].texture = Digits((value % 100) / 10);
        coalDigits[2].texture = Digits((value % 1000) / 100);
    }

    /// <summary>
    /// A single digit: Digits returns dig_0 for anything outside 1 to 9, so 10 stars shows as 0.
    /// </summary>
    public void updateStars()
    {
        if (starDigits != null && starDigits.Length > 0)
        {
            starDigits[0].texture = Digits(stars);
        }
    }

    /// <summary>
    /// Two digits, with index 1 as the units; counts of 100 or more wrap.
    /// </summary>
    public void updateMailbags()
    {
        if (mailbagDigits != null && mailbagDigits.Length > 0)
        {
            mailbagDigits[1].texture = Digits(mailbags % 10);
            mailbagDigits[0].texture = Digits((mailbags % 100) / 10);
        }
    }

    /// <summary>
    /// Maps 1 to 9 to their textures and every other value, negatives included, to dig_0; all ten
    /// dig_ textures must be in guiTextures or the lookup throws.
    /// </summary>
    public Texture2D Digits(int v)
    {
        Texture2D ret = guiTextures["dig_0"];
        switch (v)
        {
            case 1: ret = guiTextures["dig_1"]; break;
            case 2: ret = guiTextures["dig_2"]; break;
            case 3: ret = guiTextures["dig_3"]; break;
            case 4: ret = guiTextures["dig_4"]; break;
            case 5: ret = guiTextures["dig_5"]; break;
            case 6: ret = guiTextures["dig_6"]; break;
            case 7: ret = guiTextures["dig_7"]; break;
            case 8: ret = guiTextures["dig_8"]; break;
            case 9: ret = guiTextures["dig_9"]; break;
            default: break;
        }
        return ret;
    }

    /// <summary>
    /// Burns coal each frame, scaled by Time.deltaTime. Pending coalToSpend burns at the fast rate
    /// and shrinks by the same amount; otherwise the medium rate applies while accelerating and the
    /// slow rate at rest. For example, a fast rate of 3 with deltaTime 0.02 burns 0.06. Coal never
    /// drops below 0, and at 0 nothing burns, not even pending coal. With infinite coal the value
    /// is held at 99.
    /// </summary>
    public void useCoal()
    {
        if (endOfLevel)
        {
            return;
        }
        if (!infiniteCoal)
        {
            if (coal > 0)
            {
                float tickCoal = 0f;

                if (coalToSpend > 0)
                {
                    tickCoal = coalSpendigFast * Time.deltaTime;
                    coalToSpend -= tickCoal;
                    if (coalToSpend < 0)
                    {
                        coalToSpend = 0;
                    }
                }
                else if (isAccelerating)
                {
                    tickCoal = coalSpendigMedium * Time.deltaTime;
                }
                else
                {
                    tickCoal = coalSpendigSlow * Time.deltaTime;
                }
                if (tickCoal > 0)
                {
                    coal -= tickCoal;
                    if (coal < 0)
                    {
                        coal = 0;
                    }
                }
            }
        }
        else
        {
            coal = 99f;
        }
    }


    /// <summary>
    /// Takes a text command. One starting with J sets the CarKeeper jump vector from the second and
    /// third space-separated fields: "J 5 20" splits into "", "5" and "20", giving 5 × (0, 1, 0.2)
    /// = (0, 5, 1). Any other text must be an integer x, and the train is placed at that x at
    /// height 200 before the stage is constructed again. Bad numbers or missing fields throw.
    /// </summary>
    public void jumpTo(string pos)
    {
        if (endOfLevel)
        {
            return;
        }
        if (pos.ToUpper().StartsWith("J"))
        {
            CarKeeper ck = train.GetComponent<CarKeeper>();
            string[] sf = pos.Substring(1).Split(' ');
            Debug.Log("[" +sf[1] + "] --- [" +sf[2] + "]");
            float x = float.Parse(sf[1]);
            float y = float.Parse(sf[2]);
            ck.jumpVector = x * new Vector3(0,1,(y/100));            
        }
        else
        {
            int mov = int.Parse(pos);
            train_t.position = new Vector3(mov, 200, train_t.position.z);
            stgld.Construct(print);
        }
    }

    public void addToScore(int v)
    {
        if (endOfLevel)
        {
            return;
        }
        score += v;
    }

    /// <summary>
    /// Adds the pickup and caps coal at 100.
    /// </summary>
    public void addCoal(int v)
    {
        if (endOfLevel)
        {
            return;
        }
        coal += v;
        if (coal > 100)
        {
            coal = 100f;
        }
    }



    /// <summary>
    /// Turns on the loading screen and reloads GamePlay with the same selections.
    /// </summary>
    public void restartGame()
    {
        GameObject.Find("GameInfo").GetComponent<LoadingScreen>().IsLoading = true;
        SceneManager.LoadSceneAsync("GamePlay");
    }


    public void goToMenu()
    {
        GameObject.Find("GameInfo").GetComponent<LoadingScreen>().IsLoading = true;
        SceneManager.LoadSceneAsync("Settings");
    }

    /// <summary>
    /// Queues coal to burn; useCoal drains it at the fast rate over the following frames.
    /// </summary>
    public void spendCoal(float v)
    {
        if (endOfLevel)
        {
            return;
        }
        coalToSpend += v;
    }

    public float getCoal()
    {
        return coal;
    }

    /// <summary>
    /// While true, useCoal burns at the medium rate.
    /// </summary>
    public void accel(bool state)
    {
        isAccelerating = state;
    }
    #endregion

    #region DangerCountdown

    /// <summary>
    /// Shows texture arrayIndex while the stall time is within minLimit and maxLimit, swapping only
    /// when the texture differs, so each window switches once. The tick sound plays only on even
    /// indices, which Passed15SamePoint maps to whole seconds.
    /// </summary>
    private void ChangeDangerCountdownGraphic(double timeAmount, double minLimit, double maxLimit, int arrayIndex)
    {
        if (timeAmount >= minLimit && timeAmount <= maxLimit && raws["dangerCountdown"].texture != dangerCountdownTextures[arrayIndex])
        {
            if(arrayIndex != 1 && arrayIndex != 3 && arrayIndex != 5 && arrayIndex != 7 && arrayIndex != 9)
                AudHolder.Play("dangerClock");
            raws["dangerCountdown"].texture = dangerCountdownTextures[arrayIndex];
            raws["dangerCountdown"].color = new Color(1f, 1f, 1f, 1f);
        }
    }
    /// <summary>
    /// Progress means a new maximum x, which resets the real-time timer and hides the danger
    /// graphic. Without progress, from 9 seconds on, the loop checks eleven half-second windows:
    /// index 10 for 9 to 9.5, index 9 for 9.5 to 10, down to index 0 for 14 to 14.5. The tick
    /// therefore sounds at 9, 10, 11, 12, 13 and 14 seconds. Past 15 seconds the graphic is hidden
    /// and true is returned.
    /// </summary>
    private bool Passed15SamePoint()
    {
        if (train_t.position.x > maxX)
        {
            maxX = train_t.position.x;
            maxPointTime = DateTime.Now;
            raws["dangerCountdown"].color = new Color(1f, 1f, 1f, 0f);
            return false;
        }
        double timeAmount = (DateTime.Now - maxPointTime).TotalSeconds;
        double minLimit = 9;
        double maxLimit = 9.5;
        if (timeAmount >= minLimit)
        {
            for (int i = 10; i >= 0; i--)
            {
                ChangeDangerCountdownGraphic(timeAmount, minLimit, maxLimit, i);
                minLimit += 0.5;
                maxLimit += 0.5;
            }
        }

        if (timeAmount > 15f)
        {
            raws["dangerCountdown"].color = new Color(1f, 1f, 1f, 0f);
            return true;
        }
        return false;
    }
    #endregion

    #region TimeCounter

    /// <summary>
    /// Starts the level music, waits 6 scaled seconds, then shows 3, 2 and 1 two scaled seconds
    /// apart with their sounds, about one real second each at timeScale 2. It then moves the image
    /// off screen, restores the five buttons, enables play and restarts the clock.
    /// </summary>
    private IEnumerator CountDown()
    {
        if (callCountdown)
        {
            audioholder.LoadBGM(bgmName);
            audioholder.PlayStopBGM(true);
            callCountdown = false;
            RectTransform rect = guiElements["rawCountdown"].GetComponent<RectTransform>();
            yield return new WaitForSeconds(6);
            rect.anchoredPosition = new Vector2(0, 0);            
            raws["rawCountdown"].texture = guiTextures["ctdown_3"];
            audioholder.Play("Countdown3");
            yield return new WaitForSeconds(2);
            raws["rawCountdown"].texture = guiTextures["ctdown_2"];
            audioholder.Play("Countdown2");
            yield return new WaitForSeconds(2);
            raws["rawCountdown"].texture = guiTextures["ctdown_1"];
            audioholder.Play("Countdown1");
            yield return new WaitForSeconds(2);            
            rect.anchoredPosition = new Vector2(0, 3000);
            reloadButton.GetComponent<RectTransform>().anchoredPosition3D = reloadButtonPos;
            menuButton.GetComponent<RectTransform>().anchoredPosition3D = menuButtonPos;
            advanceButton.GetComponent<RectTransform>().anchoredPosition3D = advanceButtonPos;
            jumpButton.GetComponent<RectTransform>().anchoredPosition3D = jumpButtonPos;
            whistleButton.GetComponent<RectTransform>().anchoredPosition3D = whistleButtonPos;
            CanPlay = true;
            t0 = Time.time; //renewing timer on countdown
        }
    }
    /// <summary>
    /// 25 scaled seconds after game over, about 12.5 real seconds at timeScale 2, this flags
    /// FixedUpdate to load the menu.
    /// </summary>
    IEnumerator EndGameOver()
    {
        yield return new WaitForSeconds(25);
        menuBack = true;
    }
    #endregion

    #region PreferencesHERE

    #region TrainSelect

    /// <summary>
    /// Loads both textures from Resources and sets the main texture of the first material on the
    /// body and on each wheel renderer.
    /// </summary>
    private void ChangeTexture(GameObject trainGO, GameObject[] wheelsGO, string mainTx, string wheelTx)
    {
        Renderer rend = trainGO.GetComponent<Renderer>();
        Material mat = rend.materials[0];
        mat.SetTexture("_MainTex", Resources.Load<Texture2D>(mainTx));

        for (int i = 0; i < wheelsGO.Length; i++)
        {
            rend = wheelsGO[i].GetComponent<Renderer>();
            mat = rend.materials[0];
            mat.SetTexture("_MainTex", Resources.Load<Texture2D>(wheelTx));
        }
    }

    private void ChangeMesh(GameObject trainGO, GameObject[] wheelsGO, string trainFBX, string wheelsFrontFBX, string wheelsBackFBX)
    {
        trainGO = Resources.Load<GameObject>(trainFBX);
        wheelsGO[0] = Resources.Load<GameObject>(wheelsFrontFBX);
        wheelsGO[1] = Resources.Load<GameObject>(wheelsFrontFBX);
        wheelsGO[2] = Resources.Load<GameObject>(wheelsBackFBX);
        wheelsGO[3] = Resources.Load<GameObject>(wheelsBackFBX);
    }

    /// <summary>
    /// Takes the body as child 0 of Train/SkyCar and the wheels as children 11, 13, 14 and 15, so
    /// the object's child order must not change. The selected train name picks the smoke emitter
    /// and the textures; names not listed keep the scene's defaults.
    /// </summary>
    private void SelectTrain()
    {
        GameObject skyCar = GameObject.Find("Train/SkyCar/");
        GameObject trainGO = skyCar.transform.GetChild(0).gameObject;
        GameObject[] wheelsGO = new GameObject[] {
            skyCar.transform.GetChild(11).gameObject,
            skyCar.transform.GetChild(13).gameObject,
            skyCar.transform.GetChild(14).gameObject,
            skyCar.transform.GetChild(15).gameObject,
        };
        Transform[] wheelsTransform = new Transform[wheelsGO.Length];
        for (int i = 0; i < wheelsGO.Length; i++)
        {
            wheelsTransform[i] = wheelsGO[i].transform;
        }

        GameObject[] trainSmokeGO = new GameObject[]
        {
            GameObject.Find("TrainSmoke"),
            GameObject.Find("TrainSmoke_Pink")
        };

        ParticleSystem[] trainSmoke = new ParticleSystem[]
        {
            trainSmokeGO[0].GetComponent<ParticleSystem>(),
            trainSmokeGO[1].GetComponent<ParticleSystem>(),
        };

        ParticleSystem.EmissionModule[] TrainSmokeEmi = new ParticleSystem.EmissionModule[]
        {
            trainSmoke[0].emission,
            trainSmoke[1].emission
        };
        switch (appHlData.SelectedTrain)
        {
            case "MAD BARON":
                TrainSmokeEmi[0].enabled = true;
                TrainSmokeEmi[1].enabled = false;
                break;
            case "BARONESS":
                TrainSmokeEmi[0].enabled = false;
                TrainSmokeEmi[1].enabled = true;
                ChangeTexture(trainGO, wheelsGO, "Images/Train_Brness_F", "Images/Wheels_Brness");
                break;
            case "HIROSHI":
                ChangeMesh(trainGO, wheelsGO,
                    "3DModels/Player/Train_Future",
                    "3DModels/Player/Train_Future_Wheel",
                    "3DModels/Player/Train_Future_Wheel");
                ChangeTexture(trainGO, wheelsGO, "Images/Train_Future", "Images/Wheels_Future");
                break;
        }
    }

    #endregion
    #region InfiniteCoal
    /// <summary>
    /// An empty infinitecoal preference counts as false; any other stored value must read as true
    /// or false, or bool.Parse throws.
    /// </summary>
    private bool VerifyInfiniteCoal()
    {
        string sInfinitecoal = PlayerPrefs.GetString("infinitecoal");
        sInfinitecoal = sInfinitecoal == string.Empty ? "false" : sInfinitecoal;
        bool infinitecoal = bool.Parse(sInfinitecoal);
        return infinitecoal;
    }
    #endregion
    #endregion
}
