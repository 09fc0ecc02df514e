/*
 * Drives the in-game HUD and its overlay panels: level label, tile progress, points, FPS, skill
 * buttons, combo and bonus messages, and the options, completed, dead and tutorial panels.
 * Persistent state such as level, points, skill counts, sound toggles, tutorial flags and retry
 * status lives in PlayerPrefs; it is read fresh each time and written by the button handlers.
 * Panel switches first call HideAllPanels, then activate one panel and fade it in. A half-second
 * RecheckUI poll brings the game panel back once every overlay is off, the player can move, the
 * level is ready and time runs at normal speed. Tutorials and the options panel pause play through
 * Time.timeScale = 0, and closing them sets it back to 1.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
// Adding this allow us to access members of UI namespace
// including Text.

public class interfaceController : MonoBehaviour
{

    public Text level;
    public Text tilesLeft;
    public Text progressPercent;
    public Text points;

    public Image progressCircle;
    public GameObject joystick;

    /// <summary>
    /// Parallel to skillsQty: entry i is the button for PlayerPrefs key "SKILL" + (i + 1), so
    /// skills are numbered from 1, and skillsQty needs at least as many entries as this list.
    /// </summary>
    public List<GameObject> skillsButtons = new List<GameObject>();
    public List<Text> skillsQty;

    public GameObject panelGame;
    public GameObject panelCompleted;
    public GameObject panelOptions;
    public GameObject panelDead;
    public Image sfxIcon;
    public Image musicIcon;

    public Text fpsText;

    public Image retryProgress;
    /// <summary>
    /// Seconds the retry offer on the dead panel runs before it switches to the repeat/home choice.
    /// </summary>
    public float retryDuration = 3;
    /// <summary>
    /// Seconds the combo display takes to fade out; a new AddCombo during the fade restarts it,
    /// which keeps the streak alive.
    /// </summary>
    public float comboDuration = 1f;
    public float bonusDuration = 2f;

    public GameObject comboSection;
    public GameObject bonusSection;

    public AudioClip soundCompleted;
    public AudioClip soundClick;
    /// <summary>
    /// Indexed by skill number minus 1, like skillsButtons.
    /// </summary>
    public List<AudioClip> soundsSkills = new List<AudioClip>();
    /// <summary>
    /// Needs at least four clips: indexes 0 to 3 play when the combo crosses 25, 50, 75 and 100.
    /// </summary>
    public List<AudioClip> soundsCongratz = new List<AudioClip>();

    public GameObject panelTutorial;
    public GameObject panelTutorial2;
    public GameObject panelTutorialElec;
    public GameObject panelTutorialFire;
    public GameObject panelTutorialIce;
    public GameObject panelTutorialEye;
    public GameObject panelTutorialProt;

    /// <summary>
    /// Skill numbers whose cooldown timer is running; UseSkill ignores them until UnfillAmount
    /// removes them.
    /// </summary>
    private List<int> skillInUse = new List<int>();
    private GameObject player;
    /// <summary>
    /// Smoothed frame time used for the FPS readout, not the raw per-frame delta.
    /// </summary>
    private float deltaTime;

    private bool showingRetry;
    private float retryStarted;

    /// <summary>
    /// Running combo total; it is reset to 0 only after a full fade pays out its bonus.
    /// </summary>
    private int stackedCombo = 0;
    /// <summary>
    /// Handle of the running combo fade, kept so that a new AddCombo can stop it before starting
    /// another.
    /// </summary>
    private Coroutine comboRutine = null;

    // Use this for initialization
    void Awake()
    {
        // The joystick is sized from the screen: 17% of its width and 30% of its height. At
        // 1920x1080 that is 326.4 x 324, placed at x = 200 + (326.4 - 175) / 2 = 275.7 and y = 170
        // + (324 - 175) / 2 = 244.5.
        float SJWidth = Screen.width * 0.17f;
        float SJHeight = Screen.height * 0.3f;
        joystick.GetComponent<RectTransform>().sizeDelta = new Vector2(SJWidth, SJHeight);
        joystick.GetComponent<RectTransform>().localPosition = new Vector3(200f + (SJWidth - 175f) / 2, 170f + (SJHeight - 175) / 2, 0f);
        joystick.GetComponent<RectTransform>().position = new Vector3(200f + (SJWidth - 175f) / 2, 170f + (SJHeight - 175) / 2, 0f);
        joystick.transform.Find("Handle").GetComponent<RectTransform>().sizeDelta = new Vector2(SJWidth * 0.57f, SJHeight * 0.57f);

        // Buttons are set from the stored counts before the first frame is drawn.
        RefreshSkills();

        // Icons drop to 25% alpha when a toggle is 0; PlayerPrefs.GetInt returns 0 for a missing
        // key, so a toggle that was never set shows as off.
        sfxIcon.color = new Color(1f, 1f, 1f, PlayerPrefs.GetInt("Sound_SFX") == 0 ? .25f : 1f);
        musicIcon.color = new Color(1f, 1f, 1f, PlayerPrefs.GetInt("Sound_Music") == 0 ? .25f : 1f);
        GameObject.FindGameObjectWithTag("Sound_Music").GetComponent<AudioSource>().mute = PlayerPrefs.GetInt("Sound_Music") == 0;
    }

    void Start()
    {
        CheckIfShowInitTutorials();

        // RecheckUI dereferences player, so this lookup has to come before the InvokeRepeating
        // below.
        player = GameObject.FindGameObjectWithTag("Player");
        level.text = "Level " + PlayerPrefs.GetInt("LVL").ToString();
        Core.PreloadRewardedVideo();
        InvokeRepeating("RecheckUI", 0, .5f);
    }

    void RecheckUI()
    {
        // Because the game panel must be off and Time.timeScale must equal 1, this fires only when
        // nothing is showing and play is unpaused. That is how the HUD comes back after
        // HideAllPanels in NextLevel or RepeatLevel, once the level reports ready.
        if (!panelGame.activeSelf && !panelDead.activeSelf && !panelCompleted.activeSelf && !panelOptions.activeSelf && !panelTutorial.activeSelf && !panelTutorial2.activeSelf && !panelTutorialElec.activeSelf && !panelTutorialEye.activeSelf && !panelTutorialFire.activeSelf && !panelTutorialIce.activeSelf && !panelTutorialProt.activeSelf && player.GetComponent<playerController>().playerCanMove && GameObject.FindGameObjectWithTag("gameController").GetComponent<gameController>().levelReady && Time.timeScale == 1)
        {
            ShowPanelGame();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Points are reread every frame, so writes from bonuses or resurrection costs appear on
        // the next frame.
        points.text = PlayerPrefs.GetInt("POINTS").ToString();

        // Exponential moving average: each frame moves the estimate 10% toward the new frame time.
        // From 0.02 s with a 0.03 s frame it becomes 0.021 s, so fps is about 47.6 and shows as
        // 48.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float fps = 1 / deltaTime;
        fpsText.text = Mathf.Ceil(fps).ToString();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles options only from the game or options panel, so it does nothing on
            // the dead, completed or tutorial screens.
            if(panelOptions.activeSelf || panelGame.activeSelf){
                ShowHideOptions();
            }
        }
        if(showingRetry){
            // Fraction of the retry window used so far: with retryDuration 3 and 1.5 s gone, the
            // fill is 0.5. Time.time is scaled time, so the countdown stops while timeScale is 0.
            float rprogress = (Time.time - retryStarted) / retryDuration;
            retryProgress.fillAmount = rprogress;

            // The switch happens at 99% (2.97 s for 3 s). showingRetry is cleared first, so the
            // switch runs only once.
            if(rprogress >= 0.99){
                showingRetry = false;
                SwitchPanelDead(true);
            }

        }
    }

    public void CheckIfShowInitTutorials()
    {
        // Each tutorial pauses play until HideTutorial resumes it. The two checks are independent,
        // but LVL can match only one of them.
        if (PlayerPrefs.GetInt("TUTO1DONE") != 1 && PlayerPrefs.GetInt("LVL") == 1)
        {
            Time.timeScale = 0f;
            panelTutorial.SetActive(true);
        }
        if (PlayerPrefs.GetInt("TUTO2DONE") != 1 && PlayerPrefs.GetInt("LVL") == 2)
        {
            Time.timeScale = 0f;
            panelTutorial2.SetActive(true);   
        }
    }

    public void UpdateProgress(int _tilesLeft, int _tilesTotal)
    {
        // With 30 left of 120 this shows "30/120". The percent is (90 * 100) / 120 = 75, giving
        // "75%" and a fill of 0.75.
        tilesLeft.text = string.Format("{0}/{1}",_tilesLeft , _tilesTotal);

        float percent = ((_tilesTotal - _tilesLeft) * 100) / (float)_tilesTotal;
        progressPercent.text = string.Format("{0}%", percent.ToString("0"));
        progressCircle.fillAmount = percent / 100;
    }

    public void UseSkill(int skill)
    {

        // A tap during cooldown neither spends a charge nor restarts the timer.
        if (skillInUse.Contains(skill))
            return;

        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
            gameObject.GetComponent<AudioSource>().PlayOneShot(soundsSkills[skill - 1]);

        // The stored count goes down by one here; RefreshSkills, called next, greys out and
        // disables the button once it reaches 0.
        PlayerPrefs.SetInt("SKILL" + skill, PlayerPrefs.GetInt("SKILL" + skill) - 1);

        RefreshSkills();

        player.GetComponent<skillsController>().UseSkill(skill);
        // Only skills 1 and 2 get a cooldown timer and a lockout through skillInUse; higher skill
        // numbers can be used again at once.
        if (skill < 3)
            InitSkillTimer(skill);
    }

    /// <summary>
    /// Both arguments are 1-based skill numbers, and -1 means none. If both name the same skill, it
    /// is highlighted only once.
    /// </summary>
    public void RefreshSkills(int skillAdded = -1, int secondSkillAdded = -1)
    {
        for (int i = 0; i < skillsButtons.Count; i++)
        {
            skillsQty[i].text = PlayerPrefs.GetInt("SKILL" + (i + 1)).ToString();
            // A skill with charges is drawn at 78% alpha and can be clicked; one without charges
            // is drawn at 20% and is disabled.
            if (PlayerPrefs.GetInt("SKILL" + (i + 1)) > 0)
            {
                skillsButtons[i].GetComponent<Button>().interactable = true;
                skillsButtons[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.78f);
                skillsButtons[i].transform.Find("pic").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.78f);
                skillsQty[i].color = new Color(1f, 1f, 1f, 0.78f);
                skillsQty[i].transform.parent.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.78f);
            }
            else
            {
                skillsButtons[i].GetComponent<Button>().interactable = false;
                skillsButtons[i].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.2f);
                skillsButtons[i].transform.Find("pic").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.2f);
                skillsQty[i].color = new Color(1f, 1f, 1f, 0.2f);
                skillsQty[i].transform.parent.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.2f);
            }
        }

        if (skillAdded > -1)
            StartCoroutine(HighLightSkill(skillsButtons[skillAdded - 1]));

        if (secondSkillAdded > -1 && secondSkillAdded != skillAdded)
            StartCoroutine(HighLightSkill(skillsButtons[secondSkillAdded - 1]));
    }

    /// <summary>
    /// The button is tinted red and grows over 0.3 s from scale 1 to 1.3 times the scale it had at
    /// the start, then shrinks back to 1. The final RefreshSkills puts back the charge-based
    /// colours.
    /// </summary>
    IEnumerator HighLightSkill(GameObject sk)
    {
        float duration = .3f;
        float targetPercent = 1.3f;
        float startSize = 1;
        float targetSize = sk.transform.localScale.x * targetPercent;
        float t = 0f;

        sk.GetComponent<Image>().color = new Color32(255, 0, 0, 85);

        while (t < duration)
        {
            t += Time.deltaTime;
            // Clamp01 caps the last step at the target when t passes the duration.
            float newScaleFactor = Mathf.Clamp01(t / duration);
            float s = Mathf.Lerp(startSize, targetSize, newScaleFactor);
            sk.transform.localScale = new Vector3(s, s, s);
            yield return null;
        }

        t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            float newScaleFactor = Mathf.Clamp01(t / duration);
            float s = Mathf.Lerp(targetSize, startSize, newScaleFactor);
            sk.transform.localScale = new Vector3(s, s, s);
            yield return null;
        }

        sk.GetComponent<Image>().color = new Color32(255, 255, 255, 85);
        RefreshSkills();
    }

    /// <summary>
    /// Only panels that are active get a FadeOut, while the game panel is turned off at once.
    /// </summary>
    public void HideAllPanels()
    {
        if(panelCompleted.activeSelf)
            StartCoroutine(panelCompleted.GetComponent<effectsUI>().FadeOut());

        if (panelOptions.activeSelf)
            StartCoroutine(panelOptions.GetComponent<effectsUI>().FadeOut());

        panelGame.SetActive(false);
        
        if(panelDead.activeSelf)
            StartCoroutine(panelDead.GetComponent<effectsUI>().FadeOut());
        
        // Releasing the joystick clears any held direction, so the player does not keep moving
        // under a new panel.
        joystick.GetComponent<FixedJoystick>().OnPointerUp(null);
    }

    public void ShowPanelGame()
    {
        HideAllPanels();
        panelGame.SetActive(true);
        joystick.GetComponent<FixedJoystick>().OnPointerUp(null);
    }

    public void ShowPanelLevelCompleted()
    {
        HideAllPanels();

        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
            gameObject.GetComponent<AudioSource>().PlayOneShot(soundCompleted);

        panelCompleted.SetActive(true);
        StartCoroutine(panelCompleted.GetComponent<effectsUI>().FadeIn());

        // MAXLVL advances only when the finished level is the highest reached, so replaying an
        // earlier level leaves it unchanged.
        if (PlayerPrefs.GetInt("LVL") == PlayerPrefs.GetInt("MAXLVL"))
            PlayerPrefs.SetInt("MAXLVL", PlayerPrefs.GetInt("MAXLVL") + 1);

        if (Core.AllowInterstitial())
        {
            Core.ShowAdInterstitial();
        }

        // Turning off colliders stops the player from interacting with the level after it is
        // completed.
        player.GetComponent<playerController>().EnableDisableColliders(false);
    }

    public void NextLevel()
    {
        HideAllPanels();
        // LVL is written before InitLevel starts and before the label is rebuilt from it.
        PlayerPrefs.SetInt("LVL", PlayerPrefs.GetInt("LVL") + 1);
        StartCoroutine(GameObject.FindGameObjectWithTag("gameController").GetComponent<gameController>().InitLevel());
        level.text = "Level " + PlayerPrefs.GetInt("LVL").ToString();
    }

    public void InitSkillTimer(int skill)
    {
        // Marking the skill in use first makes UseSkill ignore it until the timer coroutine ends.
        skillInUse.Add(skill);
        skillsButtons[skill - 1].transform.Find("timer").gameObject.SetActive(true);
        skillsButtons[skill - 1].transform.Find("timer").GetComponent<Image>().fillAmount = 1;

        StartCoroutine(UnfillAmount(skillsButtons[skill - 1].transform.Find("timer").gameObject, skill));
    }

    IEnumerator UnfillAmount(GameObject timer, int skill)
    {
        // The cooldown is 6 seconds, or 12 for skill 1 when Core.MySkin() returns
        // SkinsNames.Shield.
        int duration = 6;
        if (Core.MySkin() == SkinsNames.Shield && skill == 1)
            duration = 12;

        float started = Time.time;

        while (Time.time - started < duration)
        {
            // Three seconds into a 6 s cooldown this gives 0.5, so the ring shows half full.
            var ahora = (Time.time - started) / duration;
            timer.GetComponent<Image>().fillAmount = 1 - ahora;
            yield return null;
        }

        // Removing the skill here, after the loop, is what lets UseSkill accept it again.
        skillInUse.Remove(skill);
        timer.SetActive(false);
    }

    public void ShowHideOptions()
    {
        ClickSound();

        // Closing options resumes time and returns to the game panel; opening them pauses time
        // before the panel fades in.
        if (panelOptions.activeSelf)
        {
            Time.timeScale = 1;
            ShowPanelGame();

        }
        else
        {
            Time.timeScale = 0;
            HideAllPanels();
            panelOptions.SetActive(true);
            StartCoroutine(panelOptions.GetComponent<effectsUI>().FadeIn());
        }
    }

    /// <summary>
    /// With false, this starts the retry countdown and shows the retry text, progress and pay
    /// options. With true, it shows the repeat/home buttons with the death text and percent
    /// instead. The video option can only be clicked while some network is reachable.
    /// </summary>
    void SwitchPanelDead(bool retryDone)
    {
        if (!retryDone)
        {
            retryStarted = Time.time;
            showingRetry = true;
        }
        panelDead.transform.Find("main").Find("repeat").gameObject.SetActive(retryDone);
        panelDead.transform.Find("main").Find("home").gameObject.SetActive(retryDone);
        panelDead.transform.Find("main").Find("dieText").gameObject.SetActive(retryDone);
        panelDead.transform.Find("main").Find("diePercent").gameObject.SetActive(retryDone);

        panelDead.transform.Find("main").Find("retryText").gameObject.SetActive(!retryDone);
        panelDead.transform.Find("main").Find("retryProgress").gameObject.SetActive(!retryDone);
        panelDead.transform.Find("main").Find("retryPayCubes").gameObject.SetActive(!retryDone);
        panelDead.transform.Find("main").Find("retryPayText").gameObject.SetActive(!retryDone);
        panelDead.transform.Find("main").Find("retryPayVideo").gameObject.SetActive(!retryDone);
        panelDead.transform.Find("main").Find("retryPayVideo").GetComponent<Button>().interactable = Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void ConfirmResurrect(int mode)
    {
        // Mode 1 costs 150 points and does nothing if the player has fewer; any other mode goes
        // through a rewarded video.
        if (mode == 1)
        {
            if (PlayerPrefs.GetInt("POINTS") < 150)
                return;

            PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") - 150);

            // RETRYDONE = 1 makes the next PlayerDead skip the retry offer and go straight to
            // repeat/home.
            PlayerPrefs.SetInt("RETRYDONE", 1);
            StartCoroutine(player.GetComponent<playerController>().Resurrect());

            ShowPanelGame();
        }
        else
        {
            // RESTATUS -1 marks a video request in flight, so repeat taps are ignored until
            // CheckRewardedVideo sees another value.
            if (PlayerPrefs.GetInt("RESTATUS") == -1)
                return;
            
            PlayerPrefs.SetInt("RADT", 2);
            PlayerPrefs.SetInt("RESTATUS", -1);
            Core.ShowRewarded();

            // The status is polled every 0.5 s, starting after 1 s, until CheckRewardedVideo
            // cancels it.
            InvokeRepeating("CheckRewardedVideo", 1, .5f);

            panelDead.transform.Find("main").Find("retryPayVideo").GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// RESTATUS 1 resurrects the player and 0 gives back the video button; while it stays -1 the
    /// poll keeps running.
    /// </summary>
    void CheckRewardedVideo()
    {
        if (PlayerPrefs.GetInt("RESTATUS") == 1)
        {
            PlayerPrefs.SetInt("RETRYDONE", 1);
            StartCoroutine(player.GetComponent<playerController>().Resurrect());

            ShowPanelGame();
            CancelInvoke("CheckRewardedVideo");
        } else if (PlayerPrefs.GetInt("RESTATUS") == 0)
        {
            CancelInvoke("CheckRewardedVideo");
            panelDead.transform.Find("main").Find("retryPayVideo").GetComponent<Button>().interactable = true;
        }
    }

    public void RepeatLevel()
    {
        // Time scale is restored because this can be reached from a paused state.
        Time.timeScale = 1;
        HideAllPanels();
        PlayerPrefs.SetInt("LVL", PlayerPrefs.GetInt("LVL"));
        StartCoroutine(GameObject.FindGameObjectWithTag("gameController").GetComponent<gameController>().InitLevel());
    }

    public void GoMenu()
    {
        // Time.timeScale is global and carries across scene loads, so it is reset before the menu
        // loads.
        Time.timeScale = 1;
        SceneManager.LoadScene("menu");
    }

    /// <summary>
    /// type is both the PlayerPrefs key and the tag of the AudioSource to mute. The value flips
    /// between 1 and 0, and a missing key (0) becomes 1.
    /// </summary>
    public void VolumeControl(string type)
    {
        PlayerPrefs.SetInt(type, PlayerPrefs.GetInt(type) == 1 ? 0 : 1);
        GameObject.FindGameObjectWithTag(type).GetComponent<AudioSource>().mute = PlayerPrefs.GetInt(type) == 0;

        if (type == "Sound_SFX")
            sfxIcon.color = new Color(1f, 1f, 1f, PlayerPrefs.GetInt(type) == 0 ? .25f : 1f);
        if (type == "Sound_Music")
            musicIcon.color = new Color(1f, 1f, 1f, PlayerPrefs.GetInt(type) == 0 ? .25f : 1f);

        if (type == "Sound_SFX")
        {
            // The SFX toggle mutes every AudioSource in the scene but the music's, which keeps its
            // own toggle.
            AudioSource[] allSounds = (AudioSource[])FindObjectsOfType(typeof(AudioSource));
            foreach (AudioSource audioSource in allSounds)
                if (audioSource.gameObject.tag != "Sound_Music")
                    audioSource.mute = PlayerPrefs.GetInt("Sound_SFX") == 0 ? true : false;
        }
    }

    public void PlayerDead()
    {
        HideAllPanels();
        panelDead.SetActive(true);
        // The dead panel shows the progress percent at the moment of death, copied from the HUD
        // label.
        panelDead.transform.Find("main").Find("diePercent").GetComponent<Text>().text = progressPercent.text;

        SwitchPanelDead(PlayerPrefs.GetInt("RETRYDONE") == 1);
        StartCoroutine(panelDead.GetComponent<effectsUI>().FadeIn());

        if (Core.AllowInterstitial())
        {
            Core.ShowAdInterstitial();
        }
    }

    public void AddCombo(int qty)
    {
        // Below 10 the milestone message is cleared, so a new streak starts with no leftover text.
        if (stackedCombo < 10)
        {
            if (comboSection.transform.Find("message").GetComponent<Text>().text != "")
                comboSection.transform.Find("message").GetComponent<Text>().text = "";
        }

        // Each milestone fires only when this addition crosses it. The else-if chain shows one
        // message per call: going from 8 to 28 crosses 10 and 25, but only "Not bad!" shows.
        if (stackedCombo < 10 && (stackedCombo + qty) >= 10)
        {
            comboSection.transform.Find("message").GetComponent<Text>().text = "Not bad!";
            comboSection.transform.Find("message").GetComponent<scaleZoom>().StartShot();
        }
        else if (stackedCombo < 25 && (stackedCombo + qty) >= 25)
        {
            comboSection.transform.Find("message").GetComponent<Text>().text = "Good!";
            comboSection.transform.Find("message").GetComponent<scaleZoom>().StartShot();
            if (PlayerPrefs.GetInt("Sound_SFX") == 1)
                gameObject.GetComponent<AudioSource>().PlayOneShot(soundsCongratz[0]);
        }
        else if (stackedCombo < 50 && (stackedCombo + qty) >= 50)
        {
            comboSection.transform.Find("message").GetComponent<Text>().text = "Well done!";
            comboSection.transform.Find("message").GetComponent<scaleZoom>().StartShot();
            if (PlayerPrefs.GetInt("Sound_SFX") == 1)
                gameObject.GetComponent<AudioSource>().PlayOneShot(soundsCongratz[1]);
        }
        else if (stackedCombo < 75 && (stackedCombo + qty) >= 75)
        {
            comboSection.transform.Find("message").GetComponent<Text>().text = "Amazing!";
            comboSection.transform.Find("message").GetComponent<scaleZoom>().StartShot();
            if (PlayerPrefs.GetInt("Sound_SFX") == 1)
                gameObject.GetComponent<AudioSource>().PlayOneShot(soundsCongratz[2]);
        }
        else if (stackedCombo < 100 && (stackedCombo + qty) >= 100)
        {
            comboSection.transform.Find("message").GetComponent<Text>().text = "Unbelievable!";
            comboSection.transform.Find("message").GetComponent<scaleZoom>().StartShot();
            if (PlayerPrefs.GetInt("Sound_SFX") == 1)
                gameObject.GetComponent<AudioSource>().PlayOneShot(soundsCongratz[3]);
        }

        stackedCombo += qty;
        comboSection.transform.Find("combo").GetComponent<Text>().text = "Combo x" + stackedCombo;
        comboSection.transform.Find("combo").GetComponent<scaleZoom>().StartShot();

        // Any running fade is stopped. A new one starts only at 10 or more, so below that the
        // total keeps building with no timeout.
        if (comboRutine != null)
            StopCoroutine(comboRutine);

        if (stackedCombo >= 10)
            comboRutine = StartCoroutine(FadeOutCombo());
    }

    /// <summary>
    /// Only a fade that runs to the end pays the bonus and resets the streak; if AddCombo stops it
    /// early, nothing is paid and the total carries on.
    /// </summary>
    IEnumerator FadeOutCombo()
    {
        float startAlpha = 1f;
        float targetAlpha = 0f;
        float t = 0f;

        comboSection.GetComponent<CanvasGroup>().alpha = startAlpha;

        while (t < comboDuration)
        {
            t += Time.deltaTime;
            float newAlphaFactor = Mathf.Clamp01(t / comboDuration);
            float s = Mathf.Lerp(startAlpha, targetAlpha, newAlphaFactor);
            comboSection.GetComponent<CanvasGroup>().alpha = s;
            yield return null;
        }

        if (comboSection.GetComponent<CanvasGroup>().alpha <= 0)
        {
            if (stackedCombo >= 10)
            {
                // Higher combos pay a larger share: 30 uses 0.3 and pays 9 points, 100 uses 0.6
                // and pays 60, and 12 uses 0.2 and pays 2.
                float comboMultiplier = stackedCombo >= 100 ? 0.6f : stackedCombo >= 75 ? 0.5f : stackedCombo >= 50 ? 0.4f : stackedCombo >= 25 ? 0.3f : 0.2f;

                int bonus = (int)(stackedCombo * comboMultiplier);
                PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") + bonus);
                bonusSection.transform.Find("bonusMessage").GetComponent<Text>().text = "Bonus +" + bonus;

                StartCoroutine(FadeOutBonus());
            }

            stackedCombo = 0;
        }

        // Clearing the handle lets the next AddCombo skip stopping a coroutine that has already
        // ended.
        comboRutine = null;
    }

    IEnumerator FadeOutBonus()
    {
        float startAlpha = 1f;
        float targetAlpha = 0f;
        float t = 0f;

        // The bonus label starts fully visible, then fades over bonusDuration; it runs on its own,
        // separate from the combo fade.
        bonusSection.GetComponent<CanvasGroup>().alpha = startAlpha;

        while (t < bonusDuration)
        {
            t += Time.deltaTime;
            float newAlphaFactor = Mathf.Clamp01(t / bonusDuration);
            float s = Mathf.Lerp(startAlpha, targetAlpha, newAlphaFactor);
            bonusSection.GetComponent<CanvasGroup>().alpha = s;
            yield return null;
        }
    }

    public void ClickSound()
    {
        // Clicks play only when the SFX toggle is exactly 1.
        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
            gameObject.GetComponent<AudioSource>().PlayOneShot(soundClick);
    }

    /// <summary>
    /// tutoIndex 1 to 7 sets the matching TUTO flag so that tutorial is not shown again. Any other
    /// value sets no flag but still closes every tutorial panel and resumes play.
    /// </summary>
    public void HideTutorial(int tutoIndex){
        if (tutoIndex == 1)
            PlayerPrefs.SetInt("TUTO1DONE", 1);
        if (tutoIndex == 2)
            PlayerPrefs.SetInt("TUTO2DONE", 1);
        if (tutoIndex == 3)
            PlayerPrefs.SetInt("TUTO3DONE", 1);
        if (tutoIndex == 4)
            PlayerPrefs.SetInt("TUTO4DONE", 1);
        if (tutoIndex == 5)
            PlayerPrefs.SetInt("TUTO5DONE", 1);
        if (tutoIndex == 6)
            PlayerPrefs.SetInt("TUTO6DONE", 1);
        if (tutoIndex == 7)
            PlayerPrefs.SetInt("TUTO7DONE", 1);

        Time.timeScale = 1f;
        panelTutorial.SetActive(false);
        panelTutorial2.SetActive(false);
        panelTutorialElec.SetActive(false);
        panelTutorialFire.SetActive(false);
        panelTutorialIce.SetActive(false);
        panelTutorialEye.SetActive(false);
        panelTutorialProt.SetActive(false);

        ShowPanelGame();
    }

    /// <summary>
    /// bossIndex 0 to 4 maps to flags TUTO3DONE to TUTO7DONE, each with its own panel. Other values
    /// show nothing, and each panel pauses play until HideTutorial closes it.
    /// </summary>
    public void CheckShowBossTutorial(int bossIndex)
    {
        if (bossIndex == 0 && PlayerPrefs.GetInt("TUTO3DONE") != 1)
        {
            Time.timeScale = 0f;
            panelTutorialElec.SetActive(true);
        }
        if (bossIndex == 1 && PlayerPrefs.GetInt("TUTO4DONE") != 1)
        {
            Time.timeScale = 0f;
            panelTutorialFire.SetActive(true);    
        } 
        if (bossIndex == 2 && PlayerPrefs.GetInt("TUTO5DONE") != 1)
        {
            Time.timeScale = 0f;
            panelTutorialIce.SetActive(true); 
        }   
        if (bossIndex == 3 && PlayerPrefs.GetInt("TUTO6DONE") != 1)
        {
            Time.timeScale = 0f; 
            panelTutorialEye.SetActive(true);
        }
        if (bossIndex == 4 && PlayerPrefs.GetInt("TUTO7DONE") != 1)
        {
            Time.timeScale = 0f;
            panelTutorialProt.SetActive(true);
        }
    }

}
