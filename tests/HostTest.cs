using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the player afresh and builds its scenes with the start's own builders.</summary>
public abstract class HostTest
{
    protected HostTest()
    {
        Host.reset();
        LocalDB.extraDataGetted = false;
        Scenes.register();
        Host.registerLevel("RaceAnti", () => Scenes.race(false, true));
    }

    /// <summary>Boots the first scene until the Garage level and the menu are up; returns the UI.</summary>
    protected static Transform boot()
    {
        Host.build(Scenes.boot);
        Host.run(0.1f);
        return XGlobal.instance.transform.Find("UI");
    }

    /// <summary>Boots, loads a race level through the loading screen and taps to start the race.</summary>
    protected static RaceScene race(string level = "Race")
    {
        boot();
        UILoading.LoadGameLevel(level);
        Host.frame();
        tap(Object.FindObjectOfType<UILoading>().transform.Find("TapArea"));
        return RaceScene.instance;
    }

    protected static void tap(Transform t) { EventSystem.tap(t.gameObject); }
    protected static bool shown(Transform t) { return t.gameObject.activeSelf; }
    protected static int count(string line) { return Debug.history.FindAll(l => l == line).Count; }
}
