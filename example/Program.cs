// The start: plays Unity's part. It registers the level builders, builds the first scene, runs the
// host's loop, and plays one short session as a player would, printing what the screens show.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main()
    {
        // Registering first lets later loads by name, such as the "Race" load below, find their
        // builders.
        Scenes.register();
        Host.build(Scenes.boot);
        // boot puts the menus under the "UI" child of the object that carries XGlobal, so these
        // Find calls depend on the names used there.
        Transform ui = Object.FindObjectOfType<XGlobal>().transform.Find("UI");
        Transform menu = ui.Find("MainMenu");
        Host.run(0.1f);
        Console.WriteLine("Level: {0}; menu shown: {1}; wait mask: {2}", Application.loadedLevelName, menu.gameObject.activeSelf, ui.Find("WaitMask").gameObject.activeSelf);
        // This first tap comes before the extra second of frames below, so the print shows whether
        // Start opens the garage before the wait is over.
        EventSystem.tap(menu.Find("Start").gameObject);
        Console.WriteLine("Start tapped while waiting; garage screen shown: {0}", ui.Find("Garage").gameObject.activeSelf);
        // After this further second of frames, the printed text expects the extra data to have
        // arrived, and the wait mask is read again.
        Host.run(1);
        Console.WriteLine("Extra data arrived; wait mask: {0}", ui.Find("WaitMask").gameObject.activeSelf);
        EventSystem.tap(menu.Find("Start").gameObject);
        Console.WriteLine("Start tapped; menu shown: {0}; garage screen shown: {1}", menu.gameObject.activeSelf, ui.Find("Garage").gameObject.activeSelf);

        // What the garage's race button does: the first match of the first cup.
        UILoading.LoadGameLevel("Race");
        // boot builds the loading screen as a root object outside Global, so it is found by type
        // rather than through the UI transform.
        UILoading loading = Object.FindObjectOfType<UILoading>();
        Console.WriteLine("Loading {0} / {1}: {2}", loading.levelTxt.text, loading.sceneTxt.text, loading.tipsTxt.text);
        // boot gives playerList four slots; only the active ones are printed.
        foreach (Transform slot in loading.playerList.Where(s => s.gameObject.activeSelf))
            Console.WriteLine("  {0} in {1}", slot.Find("Name").GetComponent<Text>().text, slot.Find("Car").GetComponent<Text>().text);
        Host.run(0.1f);
        Console.WriteLine("Level: {0}; loaded: {1}", Application.loadedLevelName, loading.loadOkTip.activeSelf);
        // TapArea is the button boot wires to loading.OnTap. The flags and screen settings printed
        // next are read right after that tap.
        EventSystem.tap(loading.transform.Find("TapArea").gameObject);
        Console.WriteLine("Tapped: race ready {0}; resolution {1}x{2}, anti-aliasing {3}, {4} fps", GameUI.isReady, Screen.width, Screen.height, QualitySettings.antiAliasing, Application.targetFrameRate);

        drive(40);
        Console.WriteLine("Ranking:");
        // The first racer printed is the leader: most nodes passed, ties broken by the squared
        // distance to the next node.
        foreach (XCarController racer in RaceScene.instance.getAllRankedRacers())
            Console.WriteLine("  {0}: {1} nodes passed, at {2}, {3:F0} km/h", racer.name, racer.detectedPoints, racer.trans.position, racer.currentSpeedKPH);
        // Obstacle cars are not among the ranked racers, which are only the player and the rivals,
        // so they are printed apart.
        foreach (XCar obstacle in RaceScene.instance.obstacleCars)
            Console.WriteLine("  {0} at {1}", obstacle.name, obstacle.transform.position);
    }

    /// <summary>
    /// Drives the player's car with the touch buttons: steers toward its next path node, holds brake
    /// as well in sharp bends to drift, and takes nitro on the straights.
    /// </summary>
    static void drive(float seconds)
    {
        Transform buttons = GameUI.instance.transform;
        XCarController car = RaceScene.instance.playerCarEngine;
        string held = null;
        // The loop stops once the frames add up to the given seconds; with a deltaTime of 0.02, 40
        // seconds gives 2000 frames.
        for (int frame = 0; frame * Time.deltaTime < seconds; frame++)
        {
            // In the car's local space, x is the node's sideways offset (positive to the right),
            // and the angle is measured from the car's forward.
            Vector3 target = car.trans.InverseTransformPoint(XRoadSystem.instance.pathNodes[car.curTargetIdx].position);
            float angle = Mathf.Abs(Vector3.Angle(Vector3.forward, target));
            // There is a 2-unit dead zone: x = 3 picks Right, x = -1 picks neither, so no steer
            // button is held.
            string want = target.x > 2 ? "Right" : target.x < -2 ? "Left" : null;
            // Buttons change only when the choice changes. The old button is released before the
            // new one is pressed, so Left and Right are never held together and no press repeats.
            if (want != held)
            {
                if (held != null)
                    EventSystem.pointerUp(buttons.Find(held).gameObject);
                if (want != null)
                    EventSystem.pointerDown(buttons.Find(want).gameObject);
                held = want;
            }
            bool braking = buttons.Find("Brake").GetComponent<XCarInput>().pressed;
            // Brake is pressed above 45 degrees but released only below 20, so between the two the
            // brake keeps its state. Brake held with a steer button above 30 km/h starts the
            // engine's drift.
            if (angle > 45 && car.currentSpeedKPH > 60 && !braking)
                EventSystem.pointerDown(buttons.Find("Brake").gameObject);
            else if (angle < 20 && braking)
                EventSystem.pointerUp(buttons.Find("Brake").gameObject);
            // Nitro is tapped only when nearly straight and fast, and only while no nitro phase is
            // running.
            if (angle < 5 && car.currentSpeedKPH > 100 && !car.nitroAccelerating)
                EventSystem.tap(buttons.Find("Nitro").gameObject);
            // The frame runs after this frame's presses and releases are set.
            Host.frame();
            // Frame 0 also prints, then every 250th frame.
            if (frame % 250 == 0)
                Console.WriteLine("{0,5:F1}s {1}: {2:F0} km/h, {3}, nitro {4}; leader {5}", Time.time, car.trans.position, car.currentSpeedKPH, car.state, car.nitroState, RaceScene.instance.getAllRankedRacers()[0].name);
        }
    }
}
