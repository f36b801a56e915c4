using UnityEngine;
using System;

/// <summary>
/// The persistent object of the first scene: it records the screen size, loads the Garage level
/// with the main menu, asks for the player's extra data, reads the back key and loads the guide
/// level on ShowGuideScene.
/// </summary>
public class XGlobal : MonoBehaviour, MsgMediator
{
    public enum ControlMode
    {
        Screen,
        Tilt
    }

    public enum GameSound
    {
        Passby_car_horn
    }

    [Serializable]
    public class XVariant
    {
        public object value;
    }

    public static XGlobal instance;
    public static int screenW;
    public static int screenH;
    public static int curBigLv;
    public static int curSubLv;
    public Sprite[] carRangeImg;
    public UIMainMenu mainMenu;

    static readonly string[] tips =
    {
        "Hold brake and steer to drift through sharp corners.",
        "Tap the nitro button for a burst of speed on the straights.",
        "Keep off the walls: grinding along them slows you down."
    };
    static readonly string[] racerNames = { "Blaze", "Viper", "Nova", "Ghost", "Rex", "Storm", "Jet", "Kai" };

    public XGameConfigs.Match curCfgMatch
    {
        // Both indices go unchecked, so a level or sub level out of range throws
        // IndexOutOfRangeException.
        get { return XGameConfigs.instance.matchLevels[curBigLv].matches[curSubLv]; }
    }

    void Awake()
    {
        instance = this;
        // This keeps the object, and the UI built under it, alive across level loads.
        DontDestroyOnLoad(gameObject);
        screenW = Screen.width;
        screenH = Screen.height;
        // It registers in Awake so it is listening before any Start sends a message.
        MsgFacade.registorMediator(this);
    }

    void Start()
    {
        UILoading.LoadGarageLevel("Garage", () => { mainMenu.show(); });
        RiseSdk.Instance.RequestExtraData(() =>
        {
            // The flag is set before the message goes out, so handlers already see it as true.
            LocalDB.extraDataGetted = true;
            MsgFacade.sendMsg(MsgFacade.MsgType.GetExtraDataSuccess, null, null);
        });
    }

    void Update()
    {
        // An open tip takes the back key first.
        if (Input.GetKeyDown(KeyCode.Escape) && !(TipManager.instance != null && TipManager.instance.onBack()))
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.OnBack, null, null);
        }
    }

    void OnDestroy()
    {
        // Unregistering stops messages from reaching a destroyed object.
        removeMsgListener();
    }

    public void handleMsg(MsgFacade.MsgType msgId, object body, Action action)
    {
        if (msgId == MsgFacade.MsgType.ShowGuideScene)
        {
            UILoading.LoadGameLevel("Guide");
        }
    }

    public void removeMsgListener()
    {
        MsgFacade.removeMediator(this);
    }

    public static void gc()
    {
        GC.Collect();
    }

    public string generateTips()
    {
        // The int Random.Range excludes its upper bound, so every index from 0 to Length - 1 can
        // come up.
        return tips[UnityEngine.Random.Range(0, tips.Length)];
    }

    public string generateRacerName()
    {
        return racerNames[UnityEngine.Random.Range(0, racerNames.Length)];
    }
}
