/*
 * Drives whole races through the host loop and checks the player's car, the touch buttons, the
 * follow camera, the rival AI, the obstacle cars and the collision rules by reading their state
 * after set stretches of simulated time. Each test starts from race(), which boots the game, loads
 * a level and taps the loading screen. Input arrives through EventSystem presses on the named
 * GameUI buttons. Contacts are faked by sending the Unity collision messages to every script on a
 * car. Host.run(seconds) and Host.frame() advance time, so the bounds asserted are tied to the
 * stub's frame step.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class RaceTests : HostTest
{
    static XCarController engine(XCar car) { return car.GetComponent<XCarController>(); }
    static GameObject button(string name) { return GameUI.instance.transform.Find(name).gameObject; }

    /// <summary>
    /// SendMessage reaches every MonoBehaviour on the car, so every script with a handler of that
    /// name sees the same fake Collision, which has one contact.
    /// </summary>
    static void collide(XCar car, string message, GameObject other, Vector3 relativeVelocity, Vector3 normal)
    {
        car.gameObject.SendMessage(message, new Collision(other, relativeVelocity, new ContactPoint { normal = normal }));
    }

    [Fact]
    public void TouchButtonsRampAndDriveThePlayersCar()
    {
        XCarController car = race().playerCarEngine;
        XCarInput right = button("Right").GetComponent<XCarInput>(), left = button("Left").GetComponent<XCarInput>();
        EventSystem.pointerDown(button("Right"));
        EventSystem.pointerDown(button("Left"));
        Host.run(0.25f);
        Assert.InRange(right.inputValue, 0.4f, 0.6f);
        Host.run(0.5f);
        Assert.Equal(new[] { 1f, -1f }, new[] { right.inputValue, left.inputValue });
        EventSystem.pointerUp(button("Left"));
        EventSystem.pointerUp(button("Right"));
        Host.run(0.6f);
        Assert.Equal(new[] { 0f, 0f }, new[] { right.inputValue, left.inputValue });
        Host.run(3);
        Assert.True(car.currentSpeedKPH > 30);
        EventSystem.pointerDown(button("Brake"));
        Assert.Equal(1, button("Brake").GetComponent<XCarInput>().inputValue);
        EventSystem.pointerDown(button("Right"));
        Host.run(0.5f);
        Assert.Equal(XCarController.CarState.Drift, car.state);
        Assert.True(car.trans.position.x > 0.5f);
        EventSystem.pointerUp(button("Brake"));
        EventSystem.pointerUp(button("Right"));
        Host.run(1);
        Assert.Equal(XCarController.CarState.Run, car.state);
        EventSystem.tap(button("Nitro"));
        Host.frame();
        Assert.Equal(XCarController.NosState.Step1, car.nitroState);
        Assert.True(car.detectedPoints >= 2);
    }

    [Fact]
    public void ForcedDriftGuideClosesOnlyWithBrakeAndSteer()
    {
        race("Guide");
        EventSystem.pointerDown(button("Nitro"));
        Assert.False(button("Nitro").GetComponent<XCarInput>().pressed);
        EventSystem.pointerDown(button("Brake"));
        Assert.True(GuideItem.forceGuiding);
        EventSystem.pointerDown(button("Left"));
        Assert.False(GuideItem.forceGuiding || GameUI.instance.transform.Find("DriftGuide").gameObject.activeSelf);
    }

    [Fact]
    public void CameraFollowsBehindWidensAndReactsToNitro()
    {
        XCarController car = race().playerCarEngine;
        XCarCamera cam = XCarCamera.instance;
        Camera sceneCam = cam.transform.Find("SceneCamera").GetComponent<Camera>();
        CC_RadialBlur blur = sceneCam.GetComponent<CC_RadialBlur>();
        Host.run(2);
        float slowFov = sceneCam.fieldOfView;
        Vector3 back = car.trans.position - cam.transform.position;
        Assert.InRange(back.z, 5.9f, 6.1f);
        Assert.InRange(-back.y, 2.3f, 2.6f);
        Host.run(6);
        Assert.True(sceneCam.fieldOfView > slowFov);
        EventSystem.tap(button("Nitro"));
        Host.run(1.5f);
        Assert.InRange((car.trans.position - cam.transform.position).z, 6.4f, 6.6f);
        Assert.True(blur.enabled);
        Assert.Equal(blur.maxAmount, blur.amount, 3);
        Host.run(2.5f);
        Assert.False(blur.enabled);
        cam.shakeCam(new Vector3(1, 1, 0));
        Host.frame();
        Assert.NotEqual(0, sceneCam.transform.localPosition.magnitude);
        Host.run(0.3f);
        Assert.Equal(0, sceneCam.transform.localPosition.magnitude);
        cam.changeCamMode();
        Host.frame();
        Assert.Equal(1, LocalDB.camMode);
        Assert.InRange((car.trans.position - cam.transform.position).magnitude, 9, 10.5f);
        // Two more changes from mode 1 land on 0, so the modes cycle through three values: 1 → 2 →
        // 0.
        cam.changeCamMode();
        cam.changeCamMode();
        Assert.Equal(0, LocalDB.camMode);
        cam.showCompleteFx();
        Assert.True(cam.completeFx.All(fx => fx.gameObject.activeSelf));
    }

    [Fact]
    public void RivalsLapDriftInCornersThenTakeNitro()
    {
        XCar rival = race().rivalCars[0];
        XCarController car = engine(rival);
        bool drifted = false, nitroAfterDrift = false;
        for (int i = 0; i < 1500; i++)
        {
            Host.frame();
            drifted |= car.state == XCarController.CarState.Drift && car.currentSpeedKPH > 50;
            nitroAfterDrift |= drifted && car.nitroState == XCarController.NosState.Step1;
        }
        Assert.True(drifted && nitroAfterDrift);
        Assert.True(car.detectedPoints >= 14);
        Assert.Equal(1, RaceScene.instance.getAllRankedRacers().Count(c => c == car));
        // Turned round with its steering locked, only the reset can face it the right way again.
        car.maxSteerAngle = 0;
        rival.transform.rotation = Quaternion.LookRotation(-rival.transform.forward);
        car.readyGo();
        Host.run(2.5f);
        Vector3 toTarget = XRoadSystem.instance.pathNodes[car.curTargetIdx].position - rival.transform.position;
        Assert.True(Vector3.Angle(rival.transform.forward, toTarget) < 60);
        // activeAI must turn the disabled car back on and move its target one node forward on the
        // road.
        rival.enabled = false;
        int target = car.curTargetIdx;
        ((XAICar)rival).activeAI();
        Assert.True(rival.enabled);
        Assert.Equal(XRoadSystem.instance.GetNextIndex(target), car.curTargetIdx);
    }

    [Theory]
    [InlineData("Race")]
    [InlineData("RaceAnti")]
    public void ObstacleCarsWaitForLeaderThenDriveTheirOwnWay(string level)
    {
        XCar[] obstacles = race(level).obstacleCars;
        int n = XRoadSystem.instance.pathNodes.Length;
        Vector3[] origins = obstacles.Select(o => o.transform.position).ToArray();
        int[] targets = obstacles.Select(o => engine(o).curTargetIdx).ToArray(), moves = new int[2];
        for (int f = 0; f < 2500; f++)
        {
            Host.frame();
            for (int i = 0; i < 2; i++)
            {
                XCarController car = engine(obstacles[i]);
                if (moves[i] == 0 && Vector3.Distance(obstacles[i].transform.position, origins[i]) > 0.01f)
                {
                    Assert.True(Vector3.Distance(RaceScene.instance.getAllRankedRacers()[0].trans.position, origins[i]) < obstacles[i].activeDis);
                    moves[i]++;
                }
                if (car.curTargetIdx != targets[i])
                {
                    Assert.Equal(obstacles[i].clockwise ? 1 : n - 1, (car.curTargetIdx - targets[i] + n) % n);
                    targets[i] = car.curTargetIdx;
                    moves[i]++;
                }
            }
        }
        Assert.True(moves.All(m => m >= 3));
    }

    [Fact]
    public void ObstacleHornsOnceNearPlayerAndRespawnsAfterCarHit()
    {
        RaceScene scene = race();
        XCar obstacle = scene.obstacleCars[0];
        XCarController player = scene.playerCarEngine;
        Vector3 origin = obstacle.transform.position;
        player.detectedPoints = 10;
        player.trans.position = origin - new Vector3(0, 0, 30);
        Host.run(1);
        Assert.Equal(1, count("Sound: Passby_car_horn"));
        collide(obstacle, "OnCollisionEnter", player.gameObject, new Vector3(0, 0, 5), -Vector3.forward);
        collide(obstacle, "OnCollisionExit", player.gameObject, Vector3.zero, -Vector3.forward);
        Host.run(1.05f);
        Assert.True(engine(obstacle).flashing);
        Host.run(1);
        Assert.True(obstacle.gameObject.activeSelf && !engine(obstacle).flashing);
        Assert.True(Vector3.Distance(origin, obstacle.transform.position) < 2);
    }

    [Fact]
    public void RivalCollisionsFollowXAICarRules()
    {
        RaceScene scene = race();
        XCar rival = scene.rivalCars[0], player = scene.playerCarEngine.car;
        XCarController car = engine(rival);
        GameObject side = new GameObject("Wall") { tag = "RoadSide" };
        Host.run(3);
        // Hitting a RoadSide wall at 30° keeps only the part of the speed along the road: 20 × cos
        // 30° ≈ 17.32, and the running direction becomes straight along +z.
        rival.transform.rotation = Quaternion.Euler(0, 30, 0);
        rival.rigid.velocity = rival.transform.forward * 20;
        collide(rival, "OnCollisionEnter", side, Vector3.zero, new Vector3(-1, 0, 0));
        Assert.True(Vector3.Angle(car.runningForward, Vector3.forward) < 0.1f);
        Assert.InRange(rival.rigid.velocity.magnitude, 17.3f, 17.35f);
        Host.frame();
        Assert.InRange(car.currentSpeed, 17.3f, 17.5f);
        for (int i = 0; i < 59; i++)
            collide(rival, "OnCollisionStay", side, Vector3.forward, new Vector3(-1, 0, 0));
        Assert.Equal(59, car.stayHitRoadSideCount);
        // The 60th consecutive wall stay puts the rival back on a path node.
        collide(rival, "OnCollisionStay", side, Vector3.forward, new Vector3(-1, 0, 0));
        Assert.Contains(XRoadSystem.instance.pathNodes, node => Vector3.Distance(node.position, rival.transform.position) < 0.01f);

        rival.rigid.velocity = new Vector3(0, 0, 10);
        player.rigid.velocity = new Vector3(0, 0, 20);
        // In a hit from behind, the player at 20 must drop to 16 and the rival at 10 must rise to
        // 13.75.
        collide(rival, "OnCollisionEnter", player.gameObject, new Vector3(0, 0, 10), -Vector3.forward);
        Assert.Equal(16, player.rigid.velocity.z, 3);
        Assert.Equal(13.75f, rival.rigid.velocity.z, 3);

        rival.transform.position = new Vector3(3, 0, 40);
        collide(rival, "OnCollisionStay", side, new Vector3(0, 0, 10), new Vector3(-1, 0, 0));
        // 31 stays against the player make the rival flash. About a second later it stops flashing
        // and stands on a path node.
        for (int i = 0; i < 31; i++)
            collide(rival, "OnCollisionStay", player.gameObject, -Vector3.forward, -Vector3.forward);
        Assert.True(car.flashing);
        Host.run(1.05f);
        Assert.False(car.flashing);
        Assert.Contains(XRoadSystem.instance.pathNodes, node => Vector3.Distance(node.position, rival.transform.position) < 0.01f);

        // Leaving the wall must clear both hit flags and the stay count, and set a downward speed
        // of 0.5.
        collide(rival, "OnCollisionExit", side, Vector3.zero, Vector3.zero);
        Assert.False(rival.hittedRoadSide || rival.hittedCar);
        Assert.Equal(0, rival.stayHitCount);
        Assert.Equal(-0.5f, rival.rigid.velocity.y);
    }
}
