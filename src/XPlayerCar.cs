using UnityEngine;

/// <summary>
/// The player's car: its engine takes the touch buttons, runs while the race runs, and counts the
/// path nodes the car passes for the ranking.
/// </summary>
public class XPlayerCar : XCar
{
    public XCarInput steerLeftInput;

    void Awake()
    {
        trans = transform;
        rigid = GetComponent<Rigidbody>();
        carEngine = GetComponent<XCarController>();
        carEngine.inputSteerL = steerLeftInput;
        carEngine.inputSteerR = steerInput;
        carEngine.inputBrake = brakeInput;
        carEngine.isAI = false;
        carEngine.car = this;
        carEngine.resetProperty(topSpeedKPH, maxAcc, maxSteerAngle);
        // The nitro button starts nitro; a press while it runs takes it a step further.
        nosInput.onPressDown += () =>
        {
            carEngine.setNitroState(carEngine.nitroAccelerating ? XCarController.NosState.Step2 : XCarController.NosState.Step1, false);
        };
    }

    void Start()
    {
        roadSystem = XRoadSystem.instance;
        // The first target is the nearest node, or the one after it when that is behind the car.
        carEngine.curTargetIdx = roadSystem.GetNearestPathNode(trans.position, 3);
        if (trans.InverseTransformPoint(roadSystem.pathNodes[carEngine.curTargetIdx].position).z < 0)
        {
            carEngine.curTargetIdx = roadSystem.GetNextIndex(carEngine.curTargetIdx);
        }
    }

    void Update()
    {
        if (GameUI.gamePause || !GameUI.isReady)
            return;
        Transform node = roadSystem.pathNodes[carEngine.curTargetIdx];
        if ((node.position - trans.position).sqrMagnitude < pathNodeDetectDistance * pathNodeDetectDistance)
        {
            carEngine.addDetectedPoint(carEngine.curTargetIdx);
            carEngine.curTargetIdx = roadSystem.GetNextIndex(carEngine.curTargetIdx);
        }
        carEngine.Update();
    }

    void FixedUpdate()
    {
        if (GameUI.gamePause || !GameUI.isReady)
            return;
        carEngine.FixedUpdate();
    }
}
