/*
 * Runs one play session of the game scene, from the idle menu through the timed round to the
 * results screen. Awake and Start read persisted PlayerPrefs values for theme, controls, sound,
 * notifications and session counters, then set up the UI and camera to match. Update handles menu
 * taps and key shortcuts until PlayButton sets Started, which starts the one-second TimeCounter
 * loop. That loop runs until the Player object is gone, then calls finalend to pay out money, save
 * and post best scores, and report achievements. Leaving the scene or replaying goes through
 * RplayWait, so the fader animation can play before the new scene loads.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class ManagerScript : MonoBehaviour
{

    public UnityEngine.UI.Text TipsText;
    /// <summary>
    /// Theme table indexed by the persisted ThemeIndex, where -1 means pick one at random. An index
    /// equal to the length or one past it selects a grayscale variant in Start.
    /// </summary>
    public ColorDefiner[] CamColors;
    /// <summary>
    /// Rotating tips shown by ChangeTip; updateControls overwrites element 0 with the hint for the
    /// current control scheme, so the array must not be empty.
    /// </summary>
    public string[] Tips;
    public GameObject Player;
    public GameObject PlayBtn;
    public GameObject Title;
    public GameObject MusicPlayer;
    public GameObject soundSpr;
    public GameObject FinalUi;
    public GameObject Fader;
    public UnityEngine.UI.Text Score;
    public UnityEngine.UI.Text FinalScore;
    public UnityEngine.UI.Text BestScore;
    public GameObject AdsManager;
    public int AdsInt;
    public GameObject LB_tut;
    public GameObject lbmgr;
    public GameObject RateUs;
    public GameObject RatedObj;
    public GameObject UserOpenionObj;
    public GameObject FirstTutorial;

    /// <summary>
    /// Index of the next tip to show; it starts at a random position and wraps to 0 after the last
    /// tip.
    /// </summary>
    private int count;
    /// <summary>
    /// Seconds survived in this round, which is also the score shown, saved and rewarded.
    /// </summary>
    private int Tcounter;
    /// <summary>
    /// False while the menu is shown; PlayButton sets it, and Update uses it to switch from menu
    /// input to in-game setup.
    /// </summary>
    private bool Started = false;
    public int test;
    public DynamicLight dl;

    public GameObject LeftJoyCntrol, RightJoyCntrol;
    public GameObject StoreBtn;
    public GameObject OpenWorldHelpPanel;
    public bool AdventureMode = false;
    VignetteAndChromaticAberration CamVignette;
    Vortex CamVortex;

    /// <summary>
    /// Makes the joystick activation in Update happen on the first frame after the round starts and
    /// not again.
    /// </summary>
    private bool runonce = false;
    public UnityEngine.UI.Text MoneyAddedTxt;
    public GameObject MoneyAdderObj;
    public GameObject SettingsPanel;
    public GameObject SettingsBtn;
    public Slider SensitivitySlider;
    public UnityEngine.UI.Text SensitivityValueTxt;
    public UnityEngine.UI.Text ShadowEnabledTxt;
    public Color EnabledColor;
    public LayerMask mask;
    public UnityEngine.UI.Text contrlTxt;
    public GameObject Vib_Icon;
    public GameObject Snd_Icon;
    public GameObject Vib_Icon_Crossed;
    public GameObject Snd_Icon_Crossed;
    public UnityEngine.UI.Text notifBtnTxt;


    // Use this for initialization
    private void Awake()
    {
        Fader.GetComponent<Animator>().SetBool("ManualFade", false);
        // In adventure mode the help panel is shown only the first time, and that first visit also
        // stores control scheme 1. Awake runs before Start, so the updateControls call in Start
        // already sees this value.
        if (AdventureMode)
        {
            if (PlayerPrefs.GetInt("OpenWorldHelpSeen2", 0) == 0)
            {
                OpenWorldHelpPanel.SetActive(true);
                PlayerPrefs.SetInt("OpenWorldHelpSeen2", 1);
                PlayerPrefs.SetInt("ControlsType", 1);
            }
            else
            {
                OpenWorldHelpPanel.SetActive(false);

            }
        }
    }

    void Start()
    {
        CamVignette = Camera.main.GetComponent<VignetteAndChromaticAberration>();
        CamVortex = Camera.main.GetComponent<Vortex>();
        updateControls();

        AdsManager = GameObject.Find("AdsManager");
        lbmgr = GameObject.Find("LeaderBoardMgr");
        // The game counter is incremented before it is read, so the first session reads 1 and gets
        // the tutorial, and later checks see the current session's number.
        PlayerPrefs.SetInt("GameNo", PlayerPrefs.GetInt("GameNo", 0) + 1);
        if (PlayerPrefs.GetInt("GameNo", 1) == 1)
        {
            Destroy(FirstTutorial, 10);
            StartCoroutine(showTut());

        }
        else
        {
            Destroy(FirstTutorial);
        }

        // The rate prompt is offered only on sessions 23 and 30 and only if not yet rated; on
        // every other session the object is destroyed.
        if (PlayerPrefs.GetInt("GameNo", 0) == 30 || PlayerPrefs.GetInt("GameNo", 0) == 23)
        {
            if (PlayerPrefs.GetInt("Rated", 0) == 0)
            {
                RateUs.SetActive(true);
            }
        }
        else
        {
            Destroy(RateUs);
        }

        if (PlayerPrefs.GetInt("GameNo", 0) == 20)
        {
            UserOpenionObj.SetActive(true);
        }
        else
        {
            Destroy(UserOpenionObj);
        }

        GameObject playerObj = GameObject.Find("Player");
        // With no stored theme a random entry is applied to the camera background and the player
        // colours (Random.Range with ints excludes the upper bound).
        if (PlayerPrefs.GetInt("ThemeIndex", -1) == -1)
        {
            int RndTheme = UnityEngine.Random.Range(0, CamColors.Length);
            Camera.main.backgroundColor = CamColors[RndTheme].CamColor;
            playerObj.GetComponent<PlayerScript>().PlayerMask.GetComponent<SpriteRenderer>().color = CamColors[RndTheme].PlayerColor;
            playerObj.GetComponent<PlayerScript>().Z1Col = CamColors[RndTheme].Z1;
            playerObj.GetComponent<PlayerScript>().glow = CamColors[RndTheme].GlowInThis;

            // After ten sessions, the grayscale effect has a one-in-CamColors.Length chance of
            // being added on top of the random theme.
            if (PlayerPrefs.GetInt("GameNo") > 10)
            {
                if (UnityEngine.Random.Range(0, CamColors.Length) == 0)
                {
                    Camera.main.GetComponent<Grayscale>().enabled = true;
                }

            }
        }
        else
        {
            int MyTheme = PlayerPrefs.GetInt("ThemeIndex", -1);
            if (MyTheme < CamColors.Length)
            {
                Camera.main.backgroundColor = CamColors[MyTheme].CamColor;
                playerObj.GetComponent<PlayerScript>().PlayerMask.GetComponent<SpriteRenderer>().color = CamColors[MyTheme].PlayerColor;
                playerObj.GetComponent<PlayerScript>().Z1Col = CamColors[MyTheme].Z1;
                playerObj.GetComponent<PlayerScript>().glow = CamColors[MyTheme].GlowInThis;
            }
            // Index equal to the table length uses entry 3 with grayscale; any larger index uses
            // entry 0 with grayscale. These match the two extra steps that _Change_Theme cycles
            // through.
            if (MyTheme == CamColors.Length)
            {
                Camera.main.backgroundColor = CamColors[3].CamColor;
                playerObj.GetComponent<PlayerScript>().PlayerMask.GetComponent<SpriteRenderer>().color = CamColors[3].PlayerColor;
                playerObj.GetComponent<PlayerScript>().Z1Col = CamColors[3].Z1;
                playerObj.GetComponent<PlayerScript>().glow = CamColors[3].GlowInThis;
                Camera.main.GetComponent<Grayscale>().enabled = true;
            }
            else if (MyTheme > CamColors.Length)
            {
                {
                    Camera.main.backgroundColor = CamColors[0].CamColor;
                    playerObj.GetComponent<PlayerScript>().PlayerMask.GetComponent<SpriteRenderer>().color = CamColors[0].PlayerColor;
                    playerObj.GetComponent<PlayerScript>().Z1Col = CamColors[0].Z1;
                    playerObj.GetComponent<PlayerScript>().glow = CamColors[0].GlowInThis;
                    Camera.main.GetComponent<Grayscale>().enabled = true;
                }
            }

        }

        // Starts the tip rotation at a random tip.
        count = UnityEngine.Random.Range(0, Tips.Length);
        if (PlayerPrefs.GetInt("SoundEnabled", 1) == 1)
        {
            soundSpr.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            soundSpr.transform.GetChild(0).gameObject.SetActive(true);
            AudioListener.volume = 0;
        }

        test = PlayerPrefs.GetInt("playedTimes", 0);

        // For a logged-in player who hasn't seen the leaderboard tutorial, playedTimes counts up
        // to 5. The tutorial is shown on the sixth such start and then marked as seen.
        if (lbmgr.GetComponent<LB_manager>().MeLoggedIn == true)
        {
            if (PlayerPrefs.GetInt("neverSeenTut2", 0) == 0)
            {
                if (PlayerPrefs.GetInt("playedTimes", 0) < 5)
                {
                    PlayerPrefs.SetInt("playedTimes", PlayerPrefs.GetInt("playedTimes", 0) + 1);
                }
                else
                {
                   LB_tut.SetActive(true);
                    PlayerPrefs.SetInt("neverSeenTut2", 1);
                }
            }
        }

        // The slider works in 0 to 100 while the stored sensitivity is 0 to 1, so a stored 0.5
        // shows as 50.
        SensitivitySlider.value = PlayerPrefs.GetFloat("Sensitivity", 0.5f) * 100;
        StartCoroutine(ChangeTipStarter());
        updateShadowState();
        updateNotif();
        StartCoroutine(getMoneyFromAd());

        RefreshThemeBtn();
        themeidStart = PlayerPrefs.GetInt("ThemeIndex", -1);
    }

    /// <summary>
    /// Pays the reward for an ad shown at the end of the previous session, which ButtonReplay flags
    /// through AdShown. The flag is cleared so the 2 money are paid only once.
    /// </summary>
    IEnumerator getMoneyFromAd()
    {
        if (PlayerPrefs.GetInt("AdShown", 0) == 1)
        {
            yield return new WaitForSeconds(1);
            PlayerPrefs.SetInt("AdShown", 0);
            int MoneyToAdd = 2;
            PlayerPrefs.SetInt("Money", (PlayerPrefs.GetInt("Money", 0) + MoneyToAdd));
            AddMoneyAnim(MoneyToAdd);
        }
        yield return null;
    }

    /// <summary>
    /// First-session tutorial: it appears after 1 s and gets its fade trigger at 5 s. Start has
    /// already scheduled it to be destroyed at 10 s.
    /// </summary>
    IEnumerator showTut()
    {
        yield return new WaitForSeconds(1f);
        FirstTutorial.SetActive(true);
        yield return new WaitForSeconds(4f);
        FirstTutorial.GetComponent<Animator>().SetTrigger("fadeOut");
    }

    void Update()
    {
        dl.GetCollidersOnScene();
        // Before the round starts, taps go to CastRay. The sensitivity label and the player's
        // multiplier follow the slider live; for example a slider value of 50 gives val 1.5.
        if (Started == false)
        {
            if (Input.GetMouseButtonDown(0))
            {
                CastRay();
            }

            SensitivityValueTxt.text = SensitivitySlider.value.ToString();
            Player.GetComponent<PlayerScript>().val = (SensitivitySlider.value / 100) + 1;
        }
        else if (!runonce)
        {
            // Only control schemes 1 and 2 need an on-screen joystick, on the right or left side;
            // touch-drag and tilt need none.
            if (PlayerPrefs.GetInt("ControlsType", 0) == 1)
            {
                RightJoyCntrol.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("ControlsType", 0) == 2)
            {
                LeftJoyCntrol.SetActive(true);
            }
            runonce = true;
        }

        if (Input.GetKeyDown(KeyCode.Space) && !Started)
        {
            PlayButton();
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            ButtonReplay();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The first Escape press only plays the exit dialogue animation, and any later press
            // quits. ExitCount is never reset in this class.
            if (ExitCount >= 1)
            {
                Application.Quit();
            }
            else
            {
                exitDialogue.transform.GetChild(0).GetComponent<Animator>().SetTrigger("MoneyAdd");
                ExitCount += 1;
            }

        }

        // VirusEffect 2 eases the vignette toward 0.3 and 1 eases it back to 0. CamTtl is the
        // per-frame blend fraction, so at 0 the intensity doesn't move.
        if (VirusEffect == 2)
        {
            CamVignette.intensity = Mathf.Lerp(CamVignette.intensity, 0.3f, CamTtl);
        }
        else if (VirusEffect == 1)
        {
            CamVignette.intensity = Mathf.Lerp(CamVignette.intensity, 0f, CamTtl);
        }

        // The V key triggers the same overlapping virus effect as Virused.
        if (Input.GetKeyDown(KeyCode.V))
        {
            virused++;
            StartCoroutine(VirusedStart());
        }
    }

    /// <summary>
    /// Menu buttons are sprites with 2D colliders, found by a raycast from the tap position and
    /// matched by GameObject name. Taps are ignored while the settings panel is open.
    /// </summary>
    void CastRay()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity);
        // The sound toggle stores its state, shows or hides the crossed-out child sprite, and
        // mutes through the global AudioListener volume.
        if (hit && !SettingsPanel.activeSelf)
        {
            if (hit.collider.gameObject.name == "SoundBtn")
            {
                if (PlayerPrefs.GetInt("SoundEnabled", 1) == 1)
                {
                    PlayerPrefs.SetInt("SoundEnabled", 0);
                    soundSpr.transform.GetChild(0).gameObject.SetActive(true);
                    AudioListener.volume = 0;
                }
                else
                {
                    PlayerPrefs.SetInt("SoundEnabled", 1);
                    soundSpr.transform.GetChild(0).gameObject.SetActive(false);
                    AudioListener.volume = 1;
                }
            }

            else if (hit.collider.gameObject.name == "rankBtn")
            {
                // The rank button shows the leaderboard for the current mode when logged in;
                // otherwise it starts a login.
                if (lbmgr.GetComponent<LB_manager>().MeLoggedIn)
                {
                    if (AdventureMode)
                    {
                        lbmgr.GetComponent<LB_manager>().LB_Show(lbmgr.GetComponent<LB_manager>().Horde_OpenWorld_Lb_ID);
                    }
                    else
                    {
                        lbmgr.GetComponent<LB_manager>().LB_Show(lbmgr.GetComponent<LB_manager>().Horde_Original_Lb_ID);
                    }
                }
                else
                {
                    lbmgr.GetComponent<LB_manager>().LB_Login();
                }

            }
        }


    }

    /// <summary>
    /// Wave changes are timed from Play: wave 2 at 12 s and wave 3 at 25 s. Each one is skipped if
    /// the player has already been destroyed.
    /// </summary>
    IEnumerator nextWave()
    {
        yield return new WaitForSeconds(12f);
        if (Player != null)
        {
            Player.GetComponent<PlayerScript>().Start2Wave();
        }

        yield return new WaitForSeconds(13f);
        if (Player != null)
        {
            Player.GetComponent<PlayerScript>().StartWave3();
        }
    }

    IEnumerator ChangeTipStarter()
    {
        yield return new WaitForSeconds(2f);
        TipsText.gameObject.GetComponent<Animator>().SetBool("ShowTips", true);
        StartCoroutine(ChangeTip());
    }

    /// <summary>
    /// Each call shows one tip, advances the index with wraparound, and starts a fresh copy of
    /// itself, so tips change every 3 s for as long as this object lives.
    /// </summary>
    IEnumerator ChangeTip()
    {
        yield return new WaitForSeconds(3f);
        TipsText.text = Tips[count];
        if (count < Tips.Length - 1)
        {
            count += 1;
        }
        else
        {
            count = 0;
        }
        StartCoroutine(ChangeTip());
    }

    /// <summary>
    /// Starts the round: it flags the manager and the player as started, starts the wave timer and
    /// score counter, plays the UI animations, and destroys the play button so it can't fire twice.
    /// </summary>
    public void PlayButton()
    {
        Started = true;
        StartCoroutine(nextWave());
        Player.GetComponent<PlayerScript>().Started = true;
        Title.GetComponent<Animator>().SetBool("GameStart", true);
        TipsText.gameObject.GetComponent<Animator>().SetBool("FadeTips", true);
        Score.gameObject.GetComponent<Animator>().SetBool("StartScore", true);
        StartCoroutine(TimeCounter());
        MusicPlayer.GetComponent<MusicManager>().ZeroToFull();
        Destroy(PlayBtn);
    }

    /// <summary>
    /// Adds one point per second while the Player object exists. The first check that finds it
    /// destroyed ends the loop and starts finalend, so the final score is whole seconds survived.
    /// </summary>
    IEnumerator TimeCounter()
    {
        yield return new WaitForSeconds(1f);
        if (Player != null)
        {
            Tcounter += 1;
            Score.text = Tcounter.ToString();
            StartCoroutine(TimeCounter());
        }
        else
        {

            MusicPlayer.GetComponent<MusicManager>().FullToHalf();
            StartCoroutine(finalend());
        }
    }

    /// <summary>
    /// Pays 2 money for every full 5 points. For example, a score of 23 gives 23/5 = 4.6, truncated
    /// to 4, for 8 money, and a score under 5 pays nothing. The money is saved at once and the
    /// animation follows a second later.
    /// </summary>
    IEnumerator GameEndMoneyGiver(int my_score)
    {
        float cm = (float)my_score / 5f;
        int coinMultiplier = (int)cm;

        if (coinMultiplier > 0)
        {
            int MoneyToAdd = coinMultiplier * 2;
            PlayerPrefs.SetInt("Money", PlayerPrefs.GetInt("Money", 0) + MoneyToAdd);
            yield return new WaitForSeconds(1);
            AddMoneyAnim(MoneyToAdd);
        }
        yield return null;
    }

    public void AddMoneyAnim(int amount)
    {
        MoneyAddedTxt.text = "+ " + amount.ToString() + " $";
        MoneyAdderObj.GetComponent<Animator>().SetTrigger("MoneyAdd");
    }


    IEnumerator finalend()
    {
        StartCoroutine(GameEndMoneyGiver(Tcounter));
        // Moves the store button into the results UI at y = -180, keeping its other coordinates.
        StoreBtn.GetComponent<RectTransform>().SetParent(FinalUi.transform);
        StoreBtn.GetComponent<RectTransform>().localPosition = new Vector3(StoreBtn.GetComponent<RectTransform>().localPosition.x, -180f, StoreBtn.GetComponent<RectTransform>().localPosition.z);

        FinalUi.SetActive(true);
        FinalScore.text = Tcounter.ToString();
        if (AdventureMode)
        {
            if (Tcounter > PlayerPrefs.GetInt("BestScore_OW", 0))
            {
                PlayerPrefs.SetInt("BestScore_OW", Tcounter);
            }
            BestScore.text = "Best " + PlayerPrefs.GetInt("BestScore_OW", 0).ToString();

            // Each mode keeps its own best score. A best above 10010 sets a persistent Cheater
            // flag, and once that flag is set no best score is posted to any leaderboard again.
            if (PlayerPrefs.GetInt("BestScore_OW", 0) > 10010)
            {
                PlayerPrefs.SetInt("Cheater", 1);
            }
            if (PlayerPrefs.GetInt("BestScore_OW", 0) < 10010 && PlayerPrefs.GetInt("Cheater", 0) == 0)
            {
                lbmgr.GetComponent<LB_manager>().LB_PostScore(PlayerPrefs.GetInt("BestScore_OW", 0), lbmgr.GetComponent<LB_manager>().Horde_OpenWorld_Lb_ID);
            }
        }
        else
        {
            if (Tcounter > PlayerPrefs.GetInt("BestScore", 0))
            {
                PlayerPrefs.SetInt("BestScore", Tcounter);
            }
            BestScore.text = "Best " + PlayerPrefs.GetInt("BestScore", 0).ToString();

            if (PlayerPrefs.GetInt("BestScore", 0) > 10010)
            {
                PlayerPrefs.SetInt("Cheater", 1);
            }
            if (PlayerPrefs.GetInt("BestScore", 0) < 10010 && PlayerPrefs.GetInt("Cheater", 0) == 0)
            {
                lbmgr.GetComponent<LB_manager>().LB_PostScore(PlayerPrefs.GetInt("BestScore", 0), lbmgr.GetComponent<LB_manager>().Horde_Original_Lb_ID);
            }
        }

        Title.GetComponent<Animator>().SetBool("TitleShow", true);
        FinalUi.GetComponent<Animator>().SetBool("gameEnd", true);
        // Puts time scale and the physics step back to these values before the results are shown.
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02F;
        yield return new WaitForSeconds(0f);

        #region AchivementsUnlocker
        AchivementsUnlocker();
        #endregion
    }


    public void ButtonReplay()
    {
        // AdsCnt defaults to 1, so the first replay stores 2. An ad is attempted whenever the
        // count is a multiple of adsCount (default 3), so with the defaults that is every third
        // replay. The result is left in AdShown for the next scene's getMoneyFromAd.
        PlayerPrefs.SetInt("AdsCnt", PlayerPrefs.GetInt("AdsCnt", 1) + 1);
        if ((PlayerPrefs.GetInt("AdsCnt", 1) % (PlayerPrefs.GetInt("adsCount", 3))) == 0)
        {
            bool adShown = AdsManager.GetComponent<AdsManager_MY>().ShowAnAd();
            if (adShown)
            {
                PlayerPrefs.SetInt("AdShown", 1);
            }
            else
            {
                PlayerPrefs.SetInt("AdShown", 0);
            }
            AdsManager.GetComponent<AdsManager_MY>().LoadAnAd();
        }
        // Reloads the current scene after the fader starts its fade-in.
        Fader.GetComponent<Animator>().SetBool("FI", true);
        StartCoroutine(RplayWait(Application.loadedLevelName));
    }

    public void RateButton()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
        // The rated flag is set once, and the thank-you object appears half a second later.
        if (PlayerPrefs.GetInt("Rated", 0) == 0)
        {
            PlayerPrefs.SetInt("Rated", 1);
            StartCoroutine(RatedShow());
        }
    }

    IEnumerator RatedShow()
    {
        yield return new WaitForSeconds(0.5f);
        RatedObj.SetActive(true);
    }

    /// <summary>
    /// The short wait lets the fader's fade-in play before the scene is replaced; every scene
    /// change in this class goes through here.
    /// </summary>
    IEnumerator RplayWait(string LoadLevelName)
    {
        yield return new WaitForSeconds(0.35f);
        Application.LoadLevel(LoadLevelName);
    }

    public void _settings_Btn()
    {

        // The slider is reset from the saved value each time the panel is toggled, so unsaved
        // slider moves are dropped. Closing the panel also reloads the scene if the theme was
        // changed.
        SensitivitySlider.value = PlayerPrefs.GetFloat("Sensitivity", 0.5f) * 100;
        if (SettingsPanel.activeSelf)
        {
            SettingsPanel.SetActive(false);
            CheckIfThemeChanged();
        }
        else
        {
            SettingsPanel.SetActive(true);
        }

    }

    public void _settings_OK_Btn()
    {
        // Saves the slider value on the 0 to 1 scale, then closes the panel like the other close
        // paths.
        PlayerPrefs.SetFloat("Sensitivity", SensitivitySlider.value / 100);
        SettingsPanel.SetActive(false);
        CheckIfThemeChanged();
    }

    public void _settings_Cancel_Btn()
    {
        SettingsPanel.SetActive(false);
        CheckIfThemeChanged();
    }

    public void _Shadow_Toggle_Btn()
    {
        if (PlayerPrefs.GetInt("ShadowToggle", 1) == 1)
        {
            PlayerPrefs.SetInt("ShadowToggle", 0);
        }
        else
        {
            PlayerPrefs.SetInt("ShadowToggle", 1);
        }
        updateShadowState();
    }

    /// <summary>
    /// Shadows are turned off by giving the light an empty layer mask, so nothing casts shadows.
    /// The label text stays the same and only its colour shows the state.
    /// </summary>
    void updateShadowState()
    {
        if (PlayerPrefs.GetInt("ShadowToggle", 1) == 1)
        {
            dl.Layer = mask;
            ShadowEnabledTxt.text = "S h a d o w s";
            ShadowEnabledTxt.color = EnabledColor;
        }
        else
        {
            dl.Layer = new LayerMask();
            ShadowEnabledTxt.text = "S h a d o w s";
            ShadowEnabledTxt.color = Color.grey;
        }
    }

    public void _Btn_ControlsToggle()
    {
        // Cycles the control schemes 0, 1, 2, 3 and back to 0. A stored value outside 0 to 3
        // matches no branch and stays unchanged.
        if (PlayerPrefs.GetInt("ControlsType", 0) == 0)
        {
            PlayerPrefs.SetInt("ControlsType", 1);
        }
        else if (PlayerPrefs.GetInt("ControlsType", 0) == 1)
        {
            PlayerPrefs.SetInt("ControlsType", 2);
        }
        else if (PlayerPrefs.GetInt("ControlsType", 0) == 2)
        {
            PlayerPrefs.SetInt("ControlsType", 3);
        }
        else if (PlayerPrefs.GetInt("ControlsType", 0) == 3)
        {
            PlayerPrefs.SetInt("ControlsType", 0);
        }
        updateControls();
    }

    void updateControls()
    {
        // Applies the stored scheme to the player (0 touch-drag, 1 and 2 joystick, 3 tilt) and
        // updates the settings label, the current tip and the first tip in the rotation. Choosing
        // tilt also recalibrates the accelerometer.
        if (PlayerPrefs.GetInt("ControlsType", 0) == 0)
        {
            Player.GetComponent<PlayerScript>().useJoyStick = false;
            Player.GetComponent<PlayerScript>().useTilt = false;
            contrlTxt.text = "T o u c h - D r a g";
            TipsText.text = "Touch & Drag To Move";
            Tips[0] = "Touch & Drag To Move";
        }
        else if (PlayerPrefs.GetInt("ControlsType", 0) == 1)
        {
            Player.GetComponent<PlayerScript>().useJoyStick = true;
            Player.GetComponent<PlayerScript>().useTilt = false;
            contrlTxt.text = "J o y s t i c - R i g h t";
            TipsText.text = "Use Joystick To Move";
            Tips[0] = "Use Joystick To Move";
        }
        else if (PlayerPrefs.GetInt("ControlsType", 0) == 2)
        {
            Player.GetComponent<PlayerScript>().useJoyStick = true;
            Player.GetComponent<PlayerScript>().useTilt = false;
            contrlTxt.text = "J o y s t i c - L e f t";
            TipsText.text = "Use Joystick To Move";
            Tips[0] = "Use Joystick To Move";
        }
        else if (PlayerPrefs.GetInt("ControlsType", 0) == 3)
        {
            Player.GetComponent<PlayerScript>().useJoyStick = false;
            Player.GetComponent<PlayerScript>().useTilt = true;
            Player.GetComponent<PlayerScript>().calibrateAccelerometer();
            contrlTxt.text = "T i l t";
            TipsText.text = "Tilt your device To Move";
            Tips[0] = "Tilt your device To Move";
        }
    }

    public void _Btn_Store()
    {
        if (AdventureMode)
        {
            PlayerPrefs.SetInt("ShopToken", 1);
        }
        else
        {
            PlayerPrefs.SetInt("ShopToken", 0);
        }
        Fader.GetComponent<Animator>().SetBool("FI", true);
        StartCoroutine(RplayWait("Shop"));
    }

    public void _Btn_MultiPlayer()
    {
        Fader.GetComponent<Animator>().SetBool("FI", true);
        if (PlayerPrefs.GetInt("NameSet", 0) == 0)
        {
            PlayerPrefs.SetInt("NameSet", 1);
            StartCoroutine(RplayWait("NameChangeScene"));
        }
        else
        {
            StartCoroutine(RplayWait("ConnectionScene"));
        }
    }

    public void _Btn_OpenWorld()
    {
        Fader.GetComponent<Animator>().SetBool("FI", true);
        StartCoroutine(RplayWait("horde_OpenWorld"));
    }

    public void _Btn_Classic()
    {
        Fader.GetComponent<Animator>().SetBool("FI", true);
        StartCoroutine(RplayWait("horde"));
    }

    public void _Btn_NotifToggle()
    {
        // Cycles the notification modes 0 to 4 and back to 0. The flags are written by updateNotif
        // before the notification alarm is set, so the alarm uses the new values.
        if (PlayerPrefs.GetInt("NotifType", 0) == 0)
        {
            PlayerPrefs.SetInt("NotifType", 1);
        }
        else if (PlayerPrefs.GetInt("NotifType", 0) == 1)
        {
            PlayerPrefs.SetInt("NotifType", 2);
        }
        else if (PlayerPrefs.GetInt("NotifType", 0) == 2)
        {
            PlayerPrefs.SetInt("NotifType", 3);
        }
        else if (PlayerPrefs.GetInt("NotifType", 0) == 3)
        {
            PlayerPrefs.SetInt("NotifType", 4);
        }
        else if (PlayerPrefs.GetInt("NotifType", 0) == 4)
        {
            PlayerPrefs.SetInt("NotifType", 0);
        }
        updateNotif();
        this.GetComponent<LocalNotificationHandler>().SetNotificationAlarm();
    }

    void updateNotif()
    {
        // Turns the mode into separate sound, vibration and enabled flags. Mode 4 only clears the
        // enabled flag and leaves the sound and vibration keys as they were.
        if (PlayerPrefs.GetInt("NotifType", 0) == 0)
        {
            PlayerPrefs.SetInt("Notif_Sound", 1);
            PlayerPrefs.SetInt("Notif_Vib", 1);
            PlayerPrefs.SetInt("Notif_Enabled", 1);
            notificationIcons(true, true, true);
        }
        else if (PlayerPrefs.GetInt("NotifType", 0) == 1)
        {
            PlayerPrefs.SetInt("Notif_Sound", 0);
            PlayerPrefs.SetInt("Notif_Vib", 1);
            PlayerPrefs.SetInt("Notif_Enabled", 1);
            notificationIcons(false, true, true);
        }
        else if (PlayerPrefs.GetInt("NotifType", 0) == 2)
        {
            PlayerPrefs.SetInt("Notif_Sound", 1);
            PlayerPrefs.SetInt("Notif_Vib", 0);
            PlayerPrefs.SetInt("Notif_Enabled", 1);
            notificationIcons(true, false, true);
        }
        else if (PlayerPrefs.GetInt("NotifType", 0) == 3)
        {
            PlayerPrefs.SetInt("Notif_Sound", 0);
            PlayerPrefs.SetInt("Notif_Vib", 0);
            PlayerPrefs.SetInt("Notif_Enabled", 1);
            notificationIcons(false, false, true);
        }
        else if (PlayerPrefs.GetInt("NotifType", 0) == 4)
        {
            PlayerPrefs.SetInt("Notif_Enabled", 0);
            notificationIcons(true, true, false);
        }
    }

    /// <summary>
    /// With notifications on, each icon shows plain or crossed-out according to its flag. With them
    /// off, the button text is greyed out and all four icons are hidden.
    /// </summary>
    void notificationIcons(bool sound, bool vib, bool notifEnabled)
    {
        if (notifEnabled)
        {
            notifBtnTxt.color = EnabledColor;
            if (sound)
            {
                Snd_Icon.SetActive(true);
                Snd_Icon_Crossed.SetActive(false);
            }
            else
            {
                Snd_Icon.SetActive(false);
                Snd_Icon_Crossed.SetActive(true);
            }
            if (vib)
            {
                Vib_Icon.SetActive(true);
                Vib_Icon_Crossed.SetActive(false);
            }
            else
            {
                Vib_Icon.SetActive(false);
                Vib_Icon_Crossed.SetActive(true);
            }
        }
        else
        {
            notifBtnTxt.color = Color.gray;
            Snd_Icon.SetActive(false);
            Snd_Icon_Crossed.SetActive(false);
            Vib_Icon.SetActive(false);
            Vib_Icon_Crossed.SetActive(false);
        }

    }

    /// <summary>
    /// Number of poison effects still running. Overlapping hits each add one, and the normal state
    /// comes back only when the last one ends.
    /// </summary>
    public int poisoned = 0;

    public void Poisoned()
    {
        poisoned += 1;
        StartCoroutine(PoisonedStart());
    }

    /// <summary>
    /// Lowers the music pitch and stops the camera from clearing between frames, so earlier frames
    /// stay on screen. This lasts 20 s per hit.
    /// </summary>
    IEnumerator PoisonedStart()
    {
        GameObject.Find("MusicPlayer").GetComponent<MusicManager>().FinalPitch = 0.8f;
        Camera.main.clearFlags = CameraClearFlags.Nothing;

        yield return new WaitForSeconds(20);
        poisoned -= 1;
        if (poisoned <= 0)
        {
            Camera.main.clearFlags = CameraClearFlags.SolidColor;
            GameObject.Find("MusicPlayer").GetComponent<MusicManager>().FinalPitch = 1f;
        }
    }

    public Image ThemeBtnImg;
    public Sprite RandomColorSprite;

    /// <summary>
    /// The theme button shows the random sprite for -1, the theme's CamColor_Fake with alpha forced
    /// to 1 for a table index, black for index equal to the length, and grey for anything beyond.
    /// </summary>
    void RefreshThemeBtn()
    {
        int themeId = PlayerPrefs.GetInt("ThemeIndex", -1);
        if (themeId == -1)
        {
            ThemeBtnImg.color = Color.white;
            ThemeBtnImg.sprite = RandomColorSprite;
        }
        else if (themeId < CamColors.Length)
        {
            ThemeBtnImg.sprite = null;
            ThemeBtnImg.color = new Color(CamColors[themeId].CamColor_Fake.r, CamColors[themeId].CamColor_Fake.g, CamColors[themeId].CamColor_Fake.b, 1);
        }
        else if (themeId == CamColors.Length)
        {
            ThemeBtnImg.sprite = null;
            ThemeBtnImg.color = Color.black;
        }
        else
        {
            ThemeBtnImg.sprite = null;
            ThemeBtnImg.color = Color.grey;
        }
    }

    /// <summary>
    /// Theme index read at the end of Start; settings compare against it to decide whether the
    /// scene must reload to apply a new theme.
    /// </summary>
    int themeidStart;
    void CheckIfThemeChanged()
    {
        if (themeidStart != PlayerPrefs.GetInt("ThemeIndex", -1))
        {
            StartCoroutine(RplayWait(Application.loadedLevelName));
        }
    }

    public void _Change_Theme()
    {
        int themeId = PlayerPrefs.GetInt("ThemeIndex", -1);
        // Steps the index through -1, 0 and up to CamColors.Length + 1, then back to -1. With 5
        // themes the order is -1, 0, 1, 2, 3, 4, 5, 6, -1.
        if (themeId < (CamColors.Length + 1))
        {
            themeId += 1;
        }
        else
        {
            themeId = -1;
        }

        PlayerPrefs.SetInt("ThemeIndex", themeId);
        RefreshThemeBtn();
    }

    public int virused = 0;

    public void Virused()
    {
        virused += 1;
        StartCoroutine(VirusedStart());
    }

    /// <summary>
    /// Each hit turns on the vignette, vortex and nausea animation and sets VirusEffect to 2 so
    /// Update eases the vignette in. After 16 s, the last running hit switches to fading out. Four
    /// seconds later it disables the effects and restores the music pitch.
    /// </summary>
    IEnumerator VirusedStart()
    {
        GameObject.Find("MusicPlayer").GetComponent<MusicManager>().FinalPitch = 0.8f;
        CamVignette.enabled = true;
        CamVortex.enabled = true;
        Camera.main.GetComponent<Animator>().SetBool("Nausia", true);
        VirusEffect = 2;
        yield return new WaitForSeconds(16);
        virused -= 1;
        if (virused <= 0)
        {
            VirusEffect = 1;
            Camera.main.GetComponent<Animator>().SetBool("Nausia", false);
            yield return new WaitForSeconds(4);
            VirusEffect = 0;
            CamVignette.enabled = false;
            CamVortex.enabled = false;
            GameObject.Find("MusicPlayer").GetComponent<MusicManager>().FinalPitch = 1f;
        }
    }

    private int ExitCount = 0;
    public GameObject exitDialogue;
    public int VirusEffect = 0; //0 No 1 Stoped 2 started
    /// <summary>
    /// Blend fraction used each frame by the vignette lerp in Update.
    /// </summary>
    public float CamTtl = 0;

    #region OpenWorld Shizz

    public void _Btn_HelpClose()
    {
        OpenWorldHelpPanel.SetActive(false);
    }

    #endregion

    #region EndGameAchivementsUnlock

    /// <summary>
    /// Checks the best score of the current mode against each threshold independently, so a best of
    /// 60 reports the 20, 40 and 60 achievements. It runs at every game end, even for achievements
    /// reported before.
    /// </summary>
    void AchivementsUnlocker()
    {
        int myBestScore = 0;
        if (AdventureMode)
        {
            myBestScore = PlayerPrefs.GetInt("BestScore_OW", 0);
        }
        else
        {
            myBestScore = PlayerPrefs.GetInt("BestScore", 0);
        }

        if (myBestScore >= 20)
        {
            unlockThisAchivement("ACHIEVEMENT_ID_SCORE_20");
        }
        if (myBestScore >= 40)
        {
            unlockThisAchivement("ACHIEVEMENT_ID_SCORE_40");
        }
        if (myBestScore >= 60)
        {
            unlockThisAchivement("ACHIEVEMENT_ID_SCORE_60");
        }
        if (myBestScore >= 100)
        {
            unlockThisAchivement("ACHIEVEMENT_ID_SCORE_100");
        }

        if (PlayerPrefs.GetInt("GameNo", 0) >= 100)
        {
            unlockThisAchivement("ACHIEVEMENT_ID_GAMES_100");
        }

        if (PlayerPrefs.GetInt("Mod", 0) != 0)
        {
            unlockThisAchivement("ACHIEVEMENT_ID_MOD");
        }
    }

    void unlockThisAchivement(string AchivementId)
    {
        // Reports 100 percent progress, which completes the achievement; the result of the
        // callback is ignored.
        Social.ReportProgress(AchivementId, 100.0, success => { });
    }

    #endregion
}
