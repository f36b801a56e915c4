// The game's scenes, built in code from the real classes, since Unity's scene files are not written:
// art and sounds are blank placeholders. The start and the tests build them the same way.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>Registers the levels and the assets that scripts load, as Unity's build would.</summary>
    public static void register()
    {
        // Race and Guide use the same builder and differ only in the guide flag; both run
        // clockwise.
        Host.registerLevel("Garage", garage);
        Host.registerLevel("Race", () => race(false, false));
        Host.registerLevel("Guide", () => race(true, false));
        // A script that loads "GameAudio" from Resources gets this empty object.
        Resources.add("GameAudio", new GameObject("GameAudio"));
    }

    /// <summary>
    /// The new object sits at its parent's origin until it is moved; a null parent leaves it at the
    /// scene root.
    /// </summary>
    public static GameObject obj(string name, Transform parent, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>
    /// It returns the same object, so it can wrap an obj call inline.
    /// </summary>
    static GameObject hidden(GameObject go) { go.SetActive(false); return go; }

    static Text text(string name, Transform parent) { return obj(name, parent, typeof(Text)).GetComponent<Text>(); }

    static GameObject button(string name, Transform parent, Action onClick)
    {
        GameObject go = obj(name, parent, typeof(Button));
        // The listener calls the given action on each click. The actions passed here are bound to
        // components that already exist.
        go.GetComponent<Button>().onClick.AddListener(() => onClick());
        return go;
    }

    /// <summary>
    /// showMsg is set after the component is added. UIScreen compares it only when a message
    /// arrives, so setting it afterwards is enough for the screen to open on that message.
    /// </summary>
    static T screen<T>(string name, Transform parent, MsgFacade.MsgType showMsg) where T : UIScreen
    {
        T s = obj(name, parent, typeof(T)).GetComponent<T>();
        s.showMsg = showMsg;
        return s;
    }

    /// <summary>The first scene: the persistent objects, the menus, the tips and the loading screen.</summary>
    public static void boot()
    {
        // AudioPlayer finds clips by name, so these names must match the names scripts pass to
        // playSound.
        GameObject global = obj("Global", null, typeof(XGlobal), typeof(AudioPlayer));
        XGlobal xGlobal = global.GetComponent<XGlobal>();
        xGlobal.carRangeImg = new[] { "RangeC", "RangeB", "RangeA" }.Select(n => new Sprite { name = n }).ToArray();
        global.GetComponent<AudioPlayer>().clips = new[] { "Passby_car_horn", "Click" }.Select(n => new AudioClip { name = n }).ToArray();
        // Program looks this child up as "UI", and the screens below are looked up under it by
        // name.
        Transform ui = obj("UI", global.transform, typeof(Canvas)).transform;

        // The menu starts hidden, and xGlobal.mainMenu keeps a reference to it. Its Start and
        // Settings buttons call the menu's own handlers.
        UIMainMenu menu = hidden(obj("MainMenu", ui, typeof(UIMainMenu))).GetComponent<UIMainMenu>();
        xGlobal.mainMenu = menu;
        button("Start", menu.transform, menu.onStart);
        button("Settings", menu.transform, menu.onSetting);
        // WaitMask has no component of its own; it is only looked up by name and switched on or
        // off.
        hidden(obj("WaitMask", ui));
        // These three screens hide themselves in UIScreen.Awake and open when their message
        // arrives; the shop also takes a ShopTabState body to pick its tab.
        screen<ShopDlg>("Shop", ui, MsgFacade.MsgType.ShowShopDlg);
        screen<UIScreen>("Settings", ui, MsgFacade.MsgType.ShowSettingDlg);
        screen<UIScreen>("Garage", ui, MsgFacade.MsgType.ShowGarage);

        TipManager tips = obj("Tips", ui, typeof(TipManager)).GetComponent<TipManager>();
        obj("MaskBtn", tips.transform);
        // Each tip panel starts hidden, and its buttons call TipManager's handlers.
        tips.normalTip = hidden(obj("NormalTip", tips.transform)).transform;
        text("Text", tips.normalTip);
        tips.getCarTip = hidden(obj("GetCarTip", tips.transform)).transform;
        obj("levels", obj("carkey", tips.getCarTip).transform, typeof(Image));
        text("Text", obj("Image", tips.getCarTip).transform);
        button("Ok", tips.getCarTip, tips.onGetCarTipOk);
        tips.payPushTip = hidden(button("PayPushTip", tips.transform, tips.goToGetVip)).transform;
        tips.ratePushTip = hidden(obj("RatePushTip", tips.transform)).transform;
        button("Rate", tips.ratePushTip, tips.goToRate);
        button("NotNow", tips.ratePushTip, tips.notGoRate);
        tips.suggestion = hidden(obj("Suggestion", tips.transform)).transform;
        button("Submit", tips.suggestion, tips.submitSuggestion);

        UILoading loading = obj("Loading", null, typeof(UILoading)).GetComponent<UILoading>();
        Transform panel = obj("Loading", loading.transform).transform;
        Transform title = obj("Title", panel).transform;
        loading.levelTxt = text("Level", title);
        loading.sceneTxt = text("Scene", title);
        Transform players = obj("Player", panel).transform;
        // This builds four player slots, P0 to P3, each with a Car and a Name text.
        loading.playerList = Enumerable.Range(0, 4).Select(i => obj("P" + i, players).transform).ToArray();
        foreach (Transform slot in loading.playerList)
        {
            text("Car", slot);
            text("Name", slot);
        }
        loading.tipsTxt = text("Tips", panel);
        loading.loadOkTip = obj("LoadOk", panel);
        loading.loadCircleTip = obj("LoadCircle", panel);
        // The clip has a name and a half-second length but no sound data.
        loading.loadCompleteClip = new AudioClip { name = "Load_complete", length = 0.5f };
        button("TapArea", loading.transform, loading.OnTap);
    }

    /// <summary>The garage: a camera on the player's car, and a comment board pointing at its wheel.</summary>
    public static void garage()
    {
        Camera cam = obj("MainCamera", null, typeof(Camera)).GetComponent<Camera>();
        // The tag lets lookups for the main camera find it.
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 2, -8);
        Transform wheel = obj("Wheel", obj("Car", null).transform).transform;
        // The wheel's parent Car stays at the origin, so the wheel's world position is (1.2, 0.4,
        // 1.5).
        wheel.position = new Vector3(1.2f, 0.4f, 1.5f);
        GameObject canvas = obj("Canvas", null, typeof(RectTransform), typeof(Canvas));
        // The canvas sits one unit in front of the camera at z -8.
        canvas.transform.position = new Vector3(0, 2, -7);
        UICommentBoard board = obj("CommentBoard", canvas.transform, typeof(LineRenderer), typeof(UICommentBoard)).GetComponent<UICommentBoard>();
        board.lineStart = obj("LineStart", board.transform, typeof(RectTransform)).transform;
        board.lineStart.localPosition = new Vector3(-0.3f, 0.2f, 0);
        board.lineEnd = obj("LineEnd", board.transform, typeof(RectTransform)).transform;
        // The board holds its two line ends as children and the wheel as its world endpoint.
        board.worldEndpoint = wheel;
    }

    static XCarButtonInput touchButton(string name, Transform parent, float maxValue, bool simulate)
    {
        XCarButtonInput input = obj(name, parent, typeof(Button), typeof(XCarButtonInput)).GetComponent<XCarButtonInput>();
        input.maxValue = maxValue;
        // The rate keeps the sign of maxValue: Left gets maxValue -1 and deltaPerSecond -2, Right
        // gets 1 and 2.
        input.deltaPerSecond = 2 * maxValue;
        input.simulate = simulate;
        return input;
    }

    static T car<T>(string name, Vector3 pos, Quaternion rot) where T : XCar
    {
        T c = obj(name, null, typeof(Rigidbody), typeof(T)).GetComponent<T>();
        // Layer 8 matches XCarController's default carNormalLayer.
        c.gameObject.layer = 8;
        c.transform.position = pos;
        c.transform.rotation = rot;
        return c;
    }

    static XAICar aiCar(string name, Vector3 pos, Quaternion rot, bool obstacle, bool clockwise)
    {
        XAICar c = car<XAICar>(name, pos, rot);
        // Each AI car gets its own steer and brake inputs as children named Steer and Brake.
        c.steerInput = obj("Steer", c.transform, typeof(XAICarInput)).GetComponent<XAICarInput>();
        c.brakeInput = obj("Brake", c.transform, typeof(XAICarInput)).GetComponent<XAICarInput>();
        c.obstacleAI = obstacle;
        c.clockwise = clockwise;
        return c;
    }

    /// <summary>
    /// A race level: a rectangular loop of path nodes (150 x 300, sharp corners), the player's car
    /// with its camera and touch buttons, two rivals and an obstacle car each way. The guide level
    /// shows the drift guide step, with the nitro button locked while it is shown.
    /// </summary>
    public static void race(bool guide, bool antiClockwise)
    {
        XRoadSystem road = obj("Road", null, typeof(XRoadSystem)).GetComponent<XRoadSystem>();
        road.antiClockwise = antiClockwise;
        Vector3[] corners = { new Vector3(0, 0, 0), new Vector3(0, 0, 300), new Vector3(150, 0, 300), new Vector3(150, 0, 0) };
        road.pathNodes = Enumerable.Range(0, 4).SelectMany(side =>
        {
            Vector3 a = corners[side], b = corners[(side + 1) % 4];
            // Nodes are 50 units apart: a 300-long side gives 6 and a 150-long side gives 3, so 18
            // in all. Each side leaves out its end corner, because the next side starts there.
            int n = (int)(Vector3.Distance(a, b) / 50);
            return Enumerable.Range(0, n).Select(i => a + (b - a) * ((float)i / n));
        }).Select((p, i) =>
        {
            // The index runs over the whole path, so the nodes are named Node0 to Node17 in path
            // order.
            Transform node = obj("Node" + i, road.transform).transform;
            node.position = p;
            return node;
        }).ToArray();

        GameUI gameUI = obj("GameUI", null, typeof(GameUI)).GetComponent<GameUI>();
        // Left's maximum is -1 and Right's is 1. The engine adds both input values, so holding
        // both cancels the steering.
        XCarButtonInput left = touchButton("Left", gameUI.transform, -1, true);
        XCarButtonInput right = touchButton("Right", gameUI.transform, 1, true);
        XCarButtonInput brake = touchButton("Brake", gameUI.transform, 1, false);
        XCarButtonInput nitro = touchButton("Nitro", gameUI.transform, 1, false);
        // GuideItem's guideType is not set here, so it keeps the enum's first value, Drift.
        // Enabling the object sets forceGuiding.
        GameObject driftGuide = obj("DriftGuide", gameUI.transform, typeof(GuideItem));
        driftGuide.SetActive(guide);
        nitro.GetComponent<Button>().interactable = !guide;

        Quaternion heading = Quaternion.Euler(0, antiClockwise ? 180 : 0, 0);
        // The start lies halfway up the first side, on Node3 at z 150.
        Vector3 start = new Vector3(0, 0, 150);
        XPlayerCar player = car<XPlayerCar>("PlayerCar", start, heading);
        player.steerLeftInput = left;
        // The right button fills steerInput and the left one fills steerLeftInput.
        player.steerInput = right;
        player.brakeInput = brake;
        player.nosInput = nitro;

        XCarCamera cam = obj("CarCamera", null, typeof(XCarCamera)).GetComponent<XCarCamera>();
        // There are three camera sets: the default one, a far one (distance 9, height 4) and a
        // near one (distance 4, height 1.5).
        cam.cameraModeSet = new[] { new XCarCamera.CameraSet(), new XCarCamera.CameraSet { distance = 9, height = 4 }, new XCarCamera.CameraSet { distance = 4, height = 1.5f } };
        GameObject sceneCam = obj("SceneCamera", cam.transform, typeof(Camera), typeof(CC_RadialBlur));
        sceneCam.tag = "MainCamera";
        cam.completeFx = new[] { "Fireworks", "Confetti" }.Select(n => hidden(obj(n, cam.transform)).transform).ToArray();

        RaceScene scene = obj("RaceScene", null, typeof(RaceScene)).GetComponent<RaceScene>();
        scene.playerCarEngine = player.GetComponent<XCarController>();
        // Offsets are turned by the heading, so the rivals stay 10 units behind and 5 to either
        // side. Facing forward, that puts them at (-5, 0, 140) and (5, 0, 140).
        scene.rivalCars = new XCar[] { aiCar("Rival1", start + heading * new Vector3(-5, 0, -10), heading, false, true), aiCar("Rival2", start + heading * new Vector3(5, 0, -10), heading, false, true) };
        // The obstacles stand 4 units either side of the x 150 side, with opposite clockwise
        // flags. Both use the player's heading.
        scene.obstacleCars = new XCar[] { aiCar("ObstacleCW", new Vector3(154, 0, 200), heading, true, true), aiCar("ObstacleCCW", new Vector3(146, 0, 100), heading, true, false) };
    }
}
