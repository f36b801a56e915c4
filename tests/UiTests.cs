/*
 * UI behaviour tests that boot the game through the inherited host helpers, drive it with
 * simulated taps, key presses and advancing time, and then assert on visible objects, saved
 * preferences and the global debug log. Most tests start from boot(), which returns the UI root,
 * and locate widgets by hierarchy path. The shared state is static: PlayerPrefs, XGlobal,
 * GameUI.isReady, GuideItem.forceGuiding and Debug.history. Component tests that need no full
 * scene use Host.build to assemble a minimal object tree and set the component's serialized
 * references before its first frame runs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact relies on the HostTest base for boot, tap, shown and count, and on Host to step frames
/// and seconds.
/// </summary>
public class UiTests : HostTest
{
    [Fact]
    public void BootOpensMenuThatWaitsForExtraData()
    {
        Transform ui = boot(), menu = ui.Find("MainMenu");
        Assert.Equal("Garage", Application.loadedLevelName);
        Assert.Null(Object.FindObjectOfType<UILoading>());
        Assert.True(shown(menu) && shown(ui.Find("WaitMask")));
        // While the wait mask is up, tapping Start must leave the menu in place; it advances to
        // the garage only after the extra data has arrived.
        tap(menu.Find("Start"));
        Assert.True(shown(menu));
        // One simulated second is enough for the mask to clear, and the later assertions depend on
        // that.
        Host.run(1);
        Assert.False(shown(ui.Find("WaitMask")));
        tap(menu.Find("Settings"));
        Assert.True(shown(ui.Find("Settings")));
        tap(menu.Find("Start"));
        Assert.True(shown(ui.Find("Garage")) && !shown(menu));
    }

    [Fact]
    public void StartWithPendingGuideLoadsGuideLevel()
    {
        // Set before boot so that the menu reads the pending guide flag when Start is tapped.
        PlayerPrefs.SetInt("forceGuide", 1);
        Transform menu = boot().Find("MainMenu");
        Host.run(1);
        tap(menu.Find("Start"));
        // The level switch happens on the next frame, not inside the tap.
        Host.frame();
        Assert.Equal("Guide", Application.loadedLevelName);
        Assert.True(GuideItem.forceGuiding);
    }

    [Fact]
    public void BackKeyClosesOpenTipElseSavesAndExits()
    {
        // Deleting the prefs file first means its existence at the end can only come from the save
        // made on exit.
        File.Delete(PlayerPrefs.path);
        Transform tips = boot().Find("Tips");
        TipManager.showTip(TipManager.TipMode.RatePush, null);
        // The first Escape is used up by closing the open tip, so no exit is logged yet.
        Host.pressKey(KeyCode.Escape);
        Host.frame();
        Assert.False(shown(tips.Find("RatePushTip")));
        Assert.Equal(0, count("RiseSdk: OnExit"));
        // With no tip open, Escape both logs the exit and writes prefs to disk.
        Host.pressKey(KeyCode.Escape);
        Host.frame();
        Assert.Equal(1, count("RiseSdk: OnExit"));
        Assert.True(File.Exists(PlayerPrefs.path));
    }

    [Fact]
    public void NormalTipHides2_5SecondsAfterTheLastOne()
    {
        // A tip requested before the UI exists must not throw and must not disturb later tips.
        TipManager.showTip(TipManager.TipMode.Normal, "before Awake");
        Transform tip = boot().Find("Tips/NormalTip");
        TipManager.showTip(TipManager.TipMode.Normal, "Hello");
        Assert.Equal("Hello", tip.Find("Text").GetComponent<Text>().text);
        // The hide timer restarts with each tip: "Again" comes at 2 s, so at 4 s it is only 2 s
        // old and still shown, and at 4.6 s it is 2.6 s old, past the 2.5 s limit.
        Host.run(2);
        TipManager.showTip(TipManager.TipMode.Normal, "Again");
        Host.run(2);
        Assert.True(shown(tip));
        Host.run(0.6f);
        Assert.False(shown(tip));
    }

    [Fact]
    public void GetCarTipShowsCarUnderMaskUntilOk()
    {
        Transform tips = boot().Find("Tips"), tip = tips.Find("GetCarTip");
        // For GetCar, the extra argument is an index into the car tables; index 2 selects both the
        // name text and carRangeImg[2].
        TipManager.showTip(TipManager.TipMode.GetCar, 2);
        Assert.Equal("Phantom", tip.Find("Image/Text").GetComponent<Text>().text);
        Assert.Same(XGlobal.instance.carRangeImg[2], tip.Find("carkey/levels").GetComponent<Image>().sprite);
        Assert.True(shown(tips.Find("MaskBtn")));
        tap(tip.Find("Ok"));
        Assert.False(shown(tip) || shown(tips.Find("MaskBtn")));
    }

    [Fact]
    public void PayPushTipOpensShopOnVipTab()
    {
        Transform ui = boot();
        TipManager.showTip(TipManager.TipMode.PayPush, "Go VIP");
        tap(ui.Find("Tips/PayPushTip"));
        Assert.False(shown(ui.Find("Tips/PayPushTip")));
        Assert.True(shown(ui.Find("Shop")));
        Assert.Equal(ShopDlg.ShopTabState.Vip, ui.Find("Shop").GetComponent<ShopDlg>().curTab);
    }

    [Fact]
    public void RatePushTipRatesOrOpensSuggestion()
    {
        Transform tips = boot().Find("Tips");
        TipManager.showTip(TipManager.TipMode.RatePush, null);
        tap(tips.Find("RatePushTip/Rate"));
        Assert.Equal(1, PlayerPrefs.GetInt("rated"));
        Assert.Equal(1, count("RiseSdk: Rate"));
        // Resetting the flag allows the rate tip to be shown again on the same run.
        PlayerPrefs.SetInt("rated", 0);
        TipManager.showTip(TipManager.TipMode.RatePush, null);
        // Declining still marks the game as rated and opens the suggestion form under the mask
        // instead.
        tap(tips.Find("RatePushTip/NotNow"));
        Assert.Equal(1, PlayerPrefs.GetInt("rated"));
        Assert.True(shown(tips.Find("Suggestion")) && shown(tips.Find("MaskBtn")) && !shown(tips.Find("RatePushTip")));
        tap(tips.Find("Suggestion/Submit"));
        Assert.False(shown(tips.Find("Suggestion")) || shown(tips.Find("MaskBtn")));
    }

    [Fact]
    public void LoadingRaceLevelShowsRacersAndStartsOnceLoaded()
    {
        boot();
        // The sub-level is read when LoadGameLevel is called, so resetting it straight afterwards
        // proves the loading screen captured 1 and saved it as lastSubLv0.
        XGlobal.curSubLv = 1;
        UILoading.LoadGameLevel("Race");
        XGlobal.curSubLv = 0;
        UILoading loading = Object.FindObjectOfType<UILoading>();
        Assert.Equal("Rookie Cup", loading.levelTxt.text);
        Assert.Equal("Desert Ring", loading.sceneTxt.text);
        Transform[] slots = loading.playerList;
        Assert.Equal("Phantom", slots[0].Find("Car").GetComponent<Text>().text);
        // Slot 0 shows the first configured racer of match 1, and slot 1 is the player; the unused
        // third slot stays hidden.
        Assert.Equal(XGameConfigs.instance.matchLevels[0].matches[1].racers[0].name, slots[0].Find("Name").GetComponent<Text>().text);
        Assert.Equal(new[] { "You", "Falcon" }, new[] { "Name", "Car" }.Select(n => slots[1].Find(n).GetComponent<Text>().text));
        Assert.False(shown(slots[2]));
        Assert.Equal(1, PlayerPrefs.GetInt("lastSubLv0"));
        // A tap before loading finishes is ignored, so the race is not ready yet.
        loading.OnTap();
        Assert.False(GameUI.isReady);
        // Loading completes after one frame, which shows the OK hint and plays the completion
        // sound once.
        Host.frame();
        Assert.True(loading.loadOkTip.activeSelf);
        Assert.Equal(1, count("Sound: Load_complete"));
        tap(loading.transform.Find("TapArea"));
        Assert.True(GameUI.isReady && !shown(loading.transform));
        // With default prefs, the race starts at this resolution with antialiasing 0 and 30 fps,
        // and the banner is the last log entry.
        Assert.Equal(new[] { 1728, 972, 0, 30 }, new[] { Screen.width, Screen.height, QualitySettings.antiAliasing, Application.targetFrameRate });
        Assert.Equal("RiseSdk: ShowBanner 4", Debug.history.Last());
        // Clearing the flag and tapping again checks that the start action fires only once per
        // load.
        GameUI.isReady = false;
        loading.OnTap();
        Assert.False(GameUI.isReady);
    }

    [Fact]
    public void LowQualityAndFreeAdStartRaceAtHalfSizeWithoutBanner()
    {
        // Both prefs are read when the race starts; low quality gives the smaller resolution with
        // antialiasing 4, and freeAd closes the banner instead of showing it.
        PlayerPrefs.SetInt("highQuality", 0);
        PlayerPrefs.SetInt("freeAd", 1);
        race();
        Assert.Equal(new[] { 960, 540, 4 }, new[] { Screen.width, Screen.height, QualitySettings.antiAliasing });
        Assert.Equal("RiseSdk: CloseBanner", Debug.history.Last());
    }

    [Fact]
    public void LoadingGarageRunsActionOnceAndCloses()
    {
        boot();
        int calls = 0;
        // Garage loading hides the race title and player panels and runs the callback after a
        // short delay.
        UILoading.LoadGarageLevel("Garage", () => calls++);
        UILoading loading = Object.FindObjectOfType<UILoading>();
        Assert.False(shown(loading.transform.Find("Loading/Title")) || shown(loading.transform.Find("Loading/Player")));
        // After 0.2 s the callback has run exactly once and the loading screen has closed.
        Host.run(0.2f);
        Assert.Equal(1, calls);
        Assert.False(shown(loading.transform));
    }

    [Fact]
    public void MatchListItemShowsLockOrNamesAndSavedStars()
    {
        // Saved stars are keyed by group 0 and item index 2, so setting item.index to 2 below
        // makes two of the three stars light up.
        PlayerPrefs.SetInt("star0_2", 2);
        UIMatchListItem item = null;
        Host.build(() =>
        {
            item = Scenes.obj("Item", null, typeof(Toggle), typeof(UIMatchListItem)).GetComponent<UIMatchListItem>();
            item.index = 2;
            item.toggle = item.GetComponent<Toggle>();
            item.matchType = Scenes.obj("Type", item.transform, typeof(Text)).GetComponent<Text>();
            item.fieldName = Scenes.obj("Field", item.transform, typeof(Text)).GetComponent<Text>();
            item.lockImage = Scenes.obj("Lock", item.transform, typeof(Image)).GetComponent<Image>();
            Scenes.obj("Text", item.lockImage.transform, typeof(Text));
            item.stars = Enumerable.Range(0, 3).Select(i => Scenes.obj("Star" + i, item.transform)).ToArray();
            item.grayStars = Enumerable.Range(0, 3).Select(i => Scenes.obj("Gray" + i, item.transform, typeof(Image)).GetComponent<Image>()).ToArray();
        });
        // In the locked state, the required value 12 is shown as text on the lock, the field name
        // and gray stars are hidden, and the saved stars are still applied.
        item.updateUnlockedState(false, 12);
        Assert.Equal("12", item.lockImage.transform.Find("Text").GetComponent<Text>().text);
        Assert.True(shown(item.lockImage.transform) && !shown(item.fieldName.transform) && !shown(item.grayStars[0].transform));
        Assert.Equal(new[] { true, true, false }, item.stars.Select(s => s.activeSelf));
        // Unlocking swaps this: the lock hides, the name, type and gray stars show.
        item.updateUnlockedState(true, 12);
        Assert.True(!shown(item.lockImage.transform) && shown(item.fieldName.transform) && shown(item.matchType.transform) && shown(item.grayStars[2].transform));
    }

    [Fact]
    public void FadeImageEasesToEndThenDisablesAndReplays()
    {
        UIFadeImage fade = null;
        Host.build(() => fade = Scenes.obj("Fade", null, typeof(Image), typeof(UIFadeImage)).GetComponent<UIFadeImage>());
        Image image = fade.GetComponent<Image>();
        // After one frame the alpha is partway through the ease, neither at its start nor at its
        // end.
        Host.frame();
        Assert.InRange(image.color.a, 0.1f, 0.9f);
        Host.run(1);
        Assert.Equal(1f, image.color.a);
        Assert.False(fade.enabled);
        // Re-enabling restarts the fade from a low alpha, so the component can be replayed without
        // being rebuilt.
        fade.enabled = true;
        Assert.InRange(image.color.a, 0.1f, 0.5f);
    }

    [Fact]
    public void ActiveSoundPlaysAtOnceOrAfterDelayUnlessDisabled()
    {
        boot();
        UIActiveSound now = null, later = null;
        Host.build(() =>
        {
            now = Scenes.obj("Now", null, typeof(UIActiveSound)).GetComponent<UIActiveSound>();
            now.activeSoundNames = new[] { "Click" };
            later = Scenes.obj("Later", null, typeof(UIActiveSound)).GetComponent<UIActiveSound>();
            later.activeSoundNames = new[] { "Passby_car_horn" };
            // The first sound plays while the object is being built, and the second only after its
            // 0.5 s delay.
            later.delayTime = 0.5f;
        });
        Assert.Equal(1, count("Sound: Click"));
        Host.run(0.6f);
        Assert.Equal(1, count("Sound: Passby_car_horn"));
        // Disabling, enabling and disabling again within the delay cancels the pending play, so
        // the count stays at 1 after a further 0.6 s.
        later.enabled = false;
        later.enabled = true;
        later.enabled = false;
        Host.run(0.6f);
        Assert.Equal(1, count("Sound: Passby_car_horn"));
    }

    [Fact]
    public void CommentBoardLineFollowsWorldPointProjection()
    {
        Host.build(Scenes.garage);
        UICommentBoard board = Object.FindObjectOfType<UICommentBoard>();
        LineRenderer line = board.GetComponent<LineRenderer>();
        // The camera position is the eye point for the projection checks.
        Vector3 eye = GameObject.FindGameObjectWithTag("MainCamera").transform.position;
        for (int i = 0; i < 2; i++)
        {
            Host.frame();
            // lineEnd must lie on the ray from the camera to worldEndpoint, within 0.1 degrees,
            // and nearer to the camera than worldEndpoint.
            Vector3 toEnd = board.lineEnd.position - eye, toPoint = board.worldEndpoint.position - eye;
            Assert.True(Vector3.Angle(toEnd, toPoint) < 0.1f);
            Assert.True(toEnd.magnitude < toPoint.magnitude);
            // The LineRenderer's two points follow the start and end transforms every frame.
            Assert.Equal(board.lineStart.position, line.GetPosition(0));
            Assert.Equal(board.lineEnd.position, line.GetPosition(1));
            // Moving the endpoint before the second pass checks that the projection is recomputed
            // each frame and not only once at start.
            board.worldEndpoint.position = new Vector3(-2, 1, 3);
        }
    }
}
