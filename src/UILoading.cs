/*
 * Runs a loading screen that survives scene changes. Each load call sets the mode, refills the
 * panel, shows it and starts an async scene load, and FixedUpdate watches for it to finish. The
 * race path then waits for OnTap, while the garage path runs a callback and hides at once. The
 * static gotoGame flag picks the mode and must be set before init, which reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class UILoading : MonoBehaviour
{
    public Text tipsTxt;
    public GameObject loadOkTip;
    public GameObject loadCircleTip;
    public AudioClip loadCompleteClip;
    public Text levelTxt;
    public Text sceneTxt;
    public Transform[] playerList;

    static UILoading instance;
    bool loadingComplete;
    AsyncOperation loadingOperation;
    Action completeAction;
    static bool gotoGame = true;

    bool taped;
    void Awake()
    {
        // A newer loading screen replaces the old one, whose object is destroyed.
        // DontDestroyOnLoad keeps this one alive through the load it starts.
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        init();
    }

	/// <summary>
	/// loadingOperation is only assigned inside CoLoadLevel, so nothing runs before a load has started.
	/// The 0.99 threshold catches progress reaching 1, and loadingComplete makes the branch run
	/// once.
	/// </summary>
	void FixedUpdate () {
        if (loadingOperation != null && loadingOperation.progress > 0.99 && !loadingComplete)
        {
            loadingComplete = true;
            XGlobal.gc();
            if (gotoGame)
            {
                // In race mode this shows the ready prompt and plays the completion clip once at
                // the car camera. The sound object is removed after the clip's length.
                loadOkTip.SetActive(true);
                loadCircleTip.SetActive(false);
                var sound = AudioPlayer.instance.createSoundSource(XCarCamera.instance.transform, 10, 1, loadCompleteClip, false, true);
                DelayInvoke.delayDo(() => { if (sound != null) { Destroy(sound.gameObject); } }, loadCompleteClip.length);
            }
            else
            {
                if (completeAction != null)
                {
                    // The callback is cleared so it runs at most once per load.
                    completeAction();
                    completeAction = null;
                }
                gameObject.SetActive(false);
            }
        }
	}

    public void OnTap()
    {
        // Only the first tap after loading completes counts, and taps in the Garage scene never
        // count.
        if (taped == false && loadingComplete && Application.loadedLevelName != "Garage")
        {
            taped = true;

            var gameScene = FindObjectOfType<RaceScene>();
            gameScene.StartRacing();
            gameObject.SetActive(false);

            if (LocalDB.isHighQuality())
            {
                // For example, a 1920x1080 screen renders at 1728x972 in high quality and at
                // 960x540 otherwise. Antialiasing is set to 0 and 4 respectively.
                Screen.SetResolution((int)(XGlobal.screenW * 0.9f), (int)(XGlobal.screenH * 0.9f), true);
                QualitySettings.antiAliasing = 0;
            }
            else
            {
                Screen.SetResolution((int)(XGlobal.screenW * 0.5f), (int)(XGlobal.screenH * 0.5f), true);
                QualitySettings.antiAliasing = 4;
            }

            Application.targetFrameRate = 30;

            if (LocalDB.hasFreeAd)
            {
                RiseSdk.Instance.CloseBanner();
            }
            else
            {
                RiseSdk.Instance.ShowBanner(4);
            }
        }
    }

    //点击加载
    public static void LoadGameLevel(string levelName)
    {
        if (instance == null)
        {
            Debug.LogError("UILoading is not init");
            return;
        }

        if (!LocalDB.hasFreeAd && !LocalDB.hasForceGuide)
        {
        }
        gotoGame = true;
        instance.init();
        // The object must be active before StartCoroutine, which cannot run on an inactive object.
        // The coroutine runs up to its first yield at once, so loadingOperation is replaced before
        // the next FixedUpdate.
        instance.gameObject.SetActive(true);
        instance.StartCoroutine(instance.CoLoadLevel(levelName));
    }

    //加载恢复
    public static void LoadGarageLevel(string levelName, Action action = null)
    {
        if (instance == null)
        {
            Debug.LogError("UILoading is not init");
            return;
        }
        gotoGame = false;
        // The callback and mode are stored before init, so FixedUpdate can call the action once
        // the garage scene has loaded.
        instance.completeAction = action;
        instance.init();
        instance.gameObject.SetActive(true);
        instance.StartCoroutine(instance.CoLoadLevel(levelName));
    }

    IEnumerator CoLoadLevel(string levelName)
    {
         loadingOperation = Application.LoadLevelAsync(levelName);
        yield return loadingOperation;
    }

    /// <summary>
    /// Resets the completion and tap flags and the spinner before each load. The match level and
    /// racer list are read even in garage mode.
    /// </summary>
    void init()
    {
        RiseSdk.Instance.CloseBanner();
        loadingComplete = false;
        taped = false;
        tipsTxt.gameObject.SetActive(true);
        loadOkTip.SetActive(false);
        loadCircleTip.SetActive(true);

        XGameConfigs.MatchLevel levelData = XGameConfigs.instance.matchLevels[XGlobal.curBigLv];
        XGameConfigs.Racer[] racers = XGlobal.instance.curCfgMatch.racers;

        tipsTxt.text = "Tips: " + XGlobal.instance.generateTips();
        if (gotoGame)
        {
            transform.Find("Loading/Title").gameObject.SetActive(true);
            transform.Find("Loading/Player").gameObject.SetActive(true);

            levelTxt.text = levelData.name;
            sceneTxt.text = XGlobal.instance.curCfgMatch.showSceneName;

            XGameConfigs.Car curCar = null;
            int racersCount = racers.Length;
            Transform t = null;
            // Rows below the racer count show each opponent's car and a newly generated name. That
            // name is also written back into the racer config. Later rows are hidden.
            for (int i = playerList.Length - 1; i >= 0; i--)
            {
                t = playerList[i];
                if (i < racersCount)
                {
                    curCar = XGameConfigs.instance.cars[racers[i].carIndex];
                    t.gameObject.SetActive(true);
                    t.Find("Car").GetComponent<Text>().text = curCar.name;
                    racers[i].name = XGlobal.instance.generateRacerName();
                    t.Find("Name").GetComponent<Text>().text = racers[i].name;
                }
                else
                {
                    t.gameObject.SetActive(false);
                }
            }
            // The first unused row is then reused for the player. With four rows and three racers,
            // rows 0 to 2 are opponents and row 3 shows "You". Equal counts leave no row for the
            // player.
            if (playerList.Length > racersCount)
            {
                t = playerList[racersCount];
                t.gameObject.SetActive(true);
                t.Find("Car").GetComponent<Text>().text = XGameConfigs.instance.cars[LocalDB.curCarIdx].name;
                t.Find("Name").GetComponent<Text>().text = "You";
            }

            LocalDB.updateLastPlaySubLv(XGlobal.curBigLv, XGlobal.curSubLv);
            LocalDB.updateLastPlayBigLv(XGlobal.curBigLv);
        }
        else
        {
            transform.Find("Loading/Title").gameObject.SetActive(false);
            transform.Find("Loading/Player").gameObject.SetActive(false);
        }
    }
}
