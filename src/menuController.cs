/*
 * Runs the main menu: it sets up audio toggles, picks the start level, drives the shop, skin and
 * rating panels, and offers a limited rewarded-video bonus. Nearly all state lives in PlayerPrefs,
 * including points, skill counts, owned skins, the chosen skin, sound flags and the daily video
 * allowance, so each handler reads and writes those keys directly rather than caching them. Update
 * polls Escape, refreshes the point labels from PlayerPrefs every frame, and steps the level
 * selector while a change button is held. The rewarded-video flow snapshots points, starts the ad,
 * then polls until points rise or the RADT flag is cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Threading;

public class menuController : MonoBehaviour
{
    public Dropdown allLevels;
    public int skillPrice = 50;
    public List<Text> skillsQtys = new List<Text>();
    public List<Material> allCubesMat = new List<Material>();
    public List<Sprite> allCubesSkins = new List<Sprite>();
    public List<int> cubesPrices = new List<int>();
    public Image sfxIcon;
    public Image musicIcon;
    public Text userPoints;
    public GameObject panelExit;
    public GameObject panelShop;
    public GameObject panelSkins;
    public GameObject panelVote;
    public GameObject panelSkin;
    public GameObject panelRewarded;
    public GameObject playerPreview;
    public AudioClip soundClick;
    public AudioClip soundBuy;
    public Text shopPoints;
    public Text selectedLevelText;
    public GameObject nextLvl;
    public GameObject prevLvl;
    /// <summary>
    /// Negative means no level-change button is held; otherwise it holds the Time.time at which the
    /// hold began.
    /// </summary>
    float changeLevelInit = -1;
    /// <summary>
    /// Time.time of the last level step, used to space repeated steps while a button stays held.
    /// </summary>
    float lastChangeLevel;
    int changeLevelMode;
    int selectedCubeID = -1;
    int selectedLevel = 1;
    /// <summary>
    /// Points snapshot taken before a rewarded video, compared later to detect that the reward was
    /// paid.
    /// </summary>
    int prevPoints;

    void Awake()
    {
        InitializeVariables();

        //Initialize Levels
        if (Core.levels.Count == 0)
        {
            // Level data is loaded on a background thread only when the list is still empty, so a
            // return to the menu does not reload it; IsBackground keeps the thread from holding
            // the process open.
            new Thread(delegate ()
            {
                Thread.CurrentThread.IsBackground = true;
                Core.InitializeLevels();
            }).Start();
        }

        //Get max level.
        selectedLevel = PlayerPrefs.GetInt("MAXLVL");
    }

    void Start()
    {
        Core.InitializeAds();
        GenerateLevelsAvailable();
        LoadPlayerMat();
        Core.PreloadRewardedVideo();
        CheckRewardedVideoAvailability();
        // Delays the rating prompt by 2 seconds after the menu opens.
        Invoke("RateDelayed", 2);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape opens the exit panel only when none of the four panels that HideAllPanels
            // manages is open; otherwise it closes them all.
            if (!panelExit.activeSelf && !panelShop.activeSelf && !panelSkins.activeSelf && !panelVote.activeSelf)
            {
                panelExit.SetActive(!panelExit.activeSelf);
            }
            else
            {
                HideAllPanels();
            }
        }

        // Refreshed every frame, so point changes from purchases or rewards show without explicit
        // updates.
        userPoints.text = PlayerPrefs.GetInt("POINTS").ToString();
        shopPoints.text = userPoints.text;

        //Check continuous clicking on level change buttons
        CheckChangeLevel();

    }

    public void GenerateLevelsAvailable()
    {
        selectedLevelText.text = "Level " + selectedLevel;
        // The selector starts at MAXLVL, so there is no higher level to step to.
        nextLvl.SetActive(false);
        prevLvl.SetActive(selectedLevel > 1);
    }

    #region menu-control

    public void InitGame()
    {
        // The chosen level is handed to the main scene through the LVL key.
        PlayerPrefs.SetInt("LVL", selectedLevel);
        SceneManager.LoadScene("main");
    }

    public void VolumeControl(string type)
    {
        // Flips the stored 0/1 flag for the given key; an unset key reads as 0 and becomes 1.
        PlayerPrefs.SetInt(type, (PlayerPrefs.GetInt(type) == 1) ? 0 : 1);

        if (type == "Sound_Music")
        {
            Camera.main.GetComponent<AudioSource>().mute = PlayerPrefs.GetInt(type) == 0;
        }

        if (type == "Sound_SFX")
        {
            // Off is shown as a dimmed icon at 25% alpha rather than a separate sprite.
            sfxIcon.color = new Color(1, 1, 1, (PlayerPrefs.GetInt(type) == 0) ? 0.25f : 1);
        }

        if (type == "Sound_Music")
        {
            musicIcon.color = new Color(1, 1, 1, (PlayerPrefs.GetInt(type) == 0) ? 0.25f : 1);
        }
    }

    public void HideAllPanels()
    {
        panelExit.SetActive(false);
        panelShop.SetActive(false);
        panelSkins.SetActive(false);
        panelVote.SetActive(false);
    }

    public void ShowExitGame()
    {
        HideAllPanels();
        panelExit.SetActive(true);
    }

    public void ExitGame()
    {
        Application.Quit();
    }


    #endregion


    #region shop/skins-control

    public void ShowShop()
    {
        HideAllPanels();
        RefreshSkillsQuantities();
        panelShop.SetActive(true);
    }

    public void ShowVote()
    {
        HideAllPanels();
        panelVote.SetActive(true);
    }

    void InitializeVariables()
    {
        Core.InitPlayerPrefs();
        sfxIcon.color = new Color(1, 1, 1, (PlayerPrefs.GetInt("Sound_SFX") == 0) ? 0.25f : 1);
        musicIcon.color = new Color(1, 1, 1, (PlayerPrefs.GetInt("Sound_Music") == 0) ? 0.25f : 1);
        // Music plays from the main camera's AudioSource, so muting it silences the menu music.
        Camera.main.GetComponent<AudioSource>().mute = PlayerPrefs.GetInt("Sound_Music") == 0;
    }

    public void BuySkill(int skill)
    {
        // With the default price of 50, a balance of 49 buys nothing; 120 becomes 70 and the
        // chosen SKILL key rises by one.
        if (PlayerPrefs.GetInt("POINTS") < skillPrice)
        {
            return;
        }

        BuySound();
        PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") - skillPrice);
        PlayerPrefs.SetInt("SKILL" + skill, PlayerPrefs.GetInt("SKILL" + skill) + 1);

        RefreshSkillsQuantities();
    }

    void RefreshSkillsQuantities()
    {
        // Skill keys are 1-based (SKILL1 to SKILL4) while skillsQtys is 0-based, so the list needs
        // at least four labels.
        for (int i = 0; i < 4; i++)
        {
            skillsQtys[i].text = (PlayerPrefs.GetInt("SKILL" + (i + 1).ToString())).ToString();
        }
    }

    public void LoadSkin(int cubeID)
    {
        // Remembered for BuyOrUse, so LoadSkin must run before BuyOrUse can index the price list.
        selectedCubeID = cubeID;
        panelSkin.transform.Find("main").Find("cube").GetComponent<Image>().sprite = allCubesSkins[cubeID];
        panelSkin.transform.Find("main").Find("description").GetComponent<Text>().text = Core.CubesDesc(cubeID);

        // An owned skin (SKIN key equal to 1) shows only the use button; an unowned one shows the
        // buy text and its price, e.g. a price of 200 is shown as "-200".
        panelSkin.transform.Find("main").Find("buyOrUse").Find("use").gameObject.SetActive(PlayerPrefs.GetInt("SKIN" + cubeID) == 1);
        panelSkin.transform.Find("main").Find("buyOrUse").Find("buyText").gameObject.SetActive(!(PlayerPrefs.GetInt("SKIN" + cubeID) == 1));
        panelSkin.transform.Find("main").Find("buyOrUse").Find("cubeBuy").gameObject.SetActive(!(PlayerPrefs.GetInt("SKIN" + cubeID) == 1));
        panelSkin.transform.Find("main").Find("buyOrUse").Find("cubeBuy").Find("price").GetComponent<Text>().text = "-" + cubesPrices[cubeID];
        panelSkin.SetActive(true);
    }

    public void BuyOrUse()
    {
        // If the skin is not owned and points fall short, nothing happens.
        if (PlayerPrefs.GetInt("SKIN" + selectedCubeID) == 0)
        {
            if (PlayerPrefs.GetInt("POINTS") >= cubesPrices[selectedCubeID])
            {
                BuySound();
                PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") - cubesPrices[selectedCubeID]);
                PlayerPrefs.SetInt("SKIN" + selectedCubeID, 1);

                // Reloading the panel switches it from the buy view to the use view now that the
                // skin is owned.
                LoadSkin(selectedCubeID);
            }
        }
        else
        {
            ClickSound();
            // The chosen skin is saved, then the menu returns to the shop and the preview cube
            // takes the new material.
            PlayerPrefs.SetInt("PLAYER_SKIN", selectedCubeID);
            ShowShop();
            LoadPlayerMat();
        }
    }

    void LoadPlayerMat()
    {
        // PLAYER_SKIN reads 0 when unset, so the first material is the default skin.
        playerPreview.GetComponent<Renderer>().material = allCubesMat[PlayerPrefs.GetInt("PLAYER_SKIN")];
    }

    public void ClickSound()
    {
        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(soundClick);
        }
    }

    public void BuySound()
    {
        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(soundBuy);
        }
    }

    public void ChangeLevelEnter(int mode)
    {
        // The mode is added to selectedLevel on each step, so its sign sets the direction.
        changeLevelMode = mode;
        changeLevelInit = Time.time;
    }

    public void ChangeLevelLeave()
    {
        changeLevelInit = -1;
    }

    void CheckChangeLevel()
    {
        if (changeLevelInit < 0)
            return;

        float timeDelta = Time.time - changeLevelInit;
        // Stepping speeds up the longer the button is held: 0.3 s between steps in the first
        // second, then 0.2, 0.1 and 0.05, and 0.01 after 3 s. Held for 1.5 s, a step fires every
        // 0.2 s.
        float delay = timeDelta < 1 ? 0.3f : timeDelta < 2 ? 0.2f : timeDelta < 2.5 ? 0.1f : timeDelta < 3 ? 0.05f : 0.01f;

        if (Time.time - lastChangeLevel >= delay)
        {
            lastChangeLevel = Time.time;
            selectedLevel += changeLevelMode;
            // Clamped to 1..MAXLVL; with MAXLVL 7, stepping up from 7 gives 8, which clamps back
            // to 7.
            selectedLevel = Mathf.Min(Mathf.Max(1, selectedLevel), PlayerPrefs.GetInt("MAXLVL"));
            selectedLevelText.text = "Level " + selectedLevel;
            nextLvl.SetActive(selectedLevel < PlayerPrefs.GetInt("MAXLVL"));
            prevLvl.SetActive(selectedLevel > 1);
        }
    }

    #endregion

    #region rewarded-video-control

    public void RequestRewardedVideo()
    {
        panelRewarded.SetActive(false);
        prevPoints = PlayerPrefs.GetInt("POINTS");
        // Polls every 0.5 s after a 1 s delay, since the reward arrives asynchronously from the
        // ad.
        InvokeRepeating("CheckRewardedDone", 1, 0.5f);

        // RADT marks an ad in progress; polling stops without spending a view once this flag
        // returns to 0.
        PlayerPrefs.SetInt("RADT", 1);
        Core.ShowRewarded();
    }

    void CheckRewardedDone()
    {
        if (prevPoints < PlayerPrefs.GetInt("POINTS"))
        {
            CancelInvoke("CheckRewardedDone");
            // A view is spent only when points actually rose.
            PlayerPrefs.SetInt("RWAV", PlayerPrefs.GetInt("RWAV") - 1);
            CheckRewardedVideoAvailability();
            return;
        }

        if (PlayerPrefs.GetInt("RADT") == 0)
        {
            CancelInvoke("CheckRewardedDone");
            CheckRewardedVideoAvailability();
        }
    }

    void CheckRewardedVideoAvailability()
    {
        if (!PlayerPrefs.HasKey("CHECKLR"))
        {
            // Seeded five days in the past so the first check counts as a new day and grants the
            // allowance.
            PlayerPrefs.SetString("CHECKLR", System.DateTime.UtcNow.AddDays(-5).ToString());
        }

        System.DateTime check = System.Convert.ToDateTime(PlayerPrefs.GetString("CHECKLR"));
        // Compares calendar day, month and year in UTC, so a check at 23:50 and another at 00:10
        // count as different days and reset the allowance to three views.
        if (check.Day != System.DateTime.UtcNow.Day
            || check.Month != System.DateTime.UtcNow.Month
            || check.Year != System.DateTime.UtcNow.Year)
        {
            PlayerPrefs.SetString("CHECKLR", System.DateTime.UtcNow.ToString());
            PlayerPrefs.SetInt("RWAV", 3);
        }

        // The offer panel needs both a remaining view and network access.
        if (PlayerPrefs.GetInt("RWAV") > 0 && Application.internetReachability != NetworkReachability.NotReachable)
        {
            panelRewarded.SetActive(true);
        }
        else
        {
            panelRewarded.SetActive(false);
        }
    }

    #endregion

    #region rate
    void RateDelayed()
    {
        System.DateTime installDate = System.Convert.ToDateTime(PlayerPrefs.GetString("INSTALLDATE"));
        // A stored RATESCORE means the user has already answered, so the prompt never returns;
        // otherwise it waits until at least one day after INSTALLDATE.
        if (!PlayerPrefs.HasKey("RATESCORE"))
        {
            if ((System.DateTime.UtcNow - installDate).TotalDays >= 1 && Application.internetReachability != NetworkReachability.NotReachable)
            {
                panelVote.SetActive(true);
            }
        }
    }

    public void Rate(int rating)
    {
        // Any rating is saved so RateDelayed stops asking; only a 5 opens the market page.
        PlayerPrefs.SetInt("RATESCORE", rating);
        if (rating == 5)
        {
            Application.OpenURL("market://details?id=com.example.CubicPanic");
        }

        panelVote.SetActive(false);
    }
    #endregion
}
