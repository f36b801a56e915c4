using UnityEngine;
using System;

/// <summary>
/// The car's engine. The car script calls its Update and FixedUpdate while the race runs, so the
/// engine disables itself and the loop never runs them a second time. Its speed is read back from
/// the Rigidbody each step, so a hit that changes the velocity changes the speed.
/// </summary>
public class XCarController : MonoBehaviour
{
    public enum CarState
    {
        Run,
        Drift,
        DriftOver,
        Reverse
    }

    public enum NosState
    {
        None,
        Step1,
        Step2
    }

    public event Action<NosState> OnNosStateChanged;
    public XCarInput inputSteerL;
    public XCarInput inputSteerR;
    public XCarInput inputBrake;
    public float topSpeedKPH = 200;
    public float acc = 5;
    public float maxSteerAngle = 30;
    public float driftAngle = 30;
    public float nitroTime = 3;
    public int carNormalLayer = 8;
    public XCar car;
    public bool isAI;
    public int curTargetIdx;
    public int detectedPoints;
    public int stayHitRoadSideCount;
    public float currentSpeed;
    public Vector3 runningForward;
    public float carAngle;
    public float driftOverAngle;
    public bool flashing;
    public bool lightsFlashing;
    [NonSerialized]
    public Transform trans;

    Rigidbody rigid;
    float nitroLeft;

    public CarState state { get; private set; }
    public NosState nitroState { get; private set; }

    public bool nitroAccelerating
    {
        get { return nitroState != NosState.None; }
    }

    public float currentSpeedKPH
    {
        get { return currentSpeed * 3.6f; }
    }

    void Awake()
    {
        trans = transform;
        rigid = GetComponent<Rigidbody>();
        runningForward = trans.forward;
        enabled = false;
    }

    public void SetState(CarState st)
    {
        state = st;
    }

    /// <summary>
    /// keep holds the nitro until it is set again; otherwise it ends after nitroTime.
    /// </summary>
    public void setNitroState(NosState st, bool keep)
    {
        nitroLeft = keep ? float.MaxValue : nitroTime;
        if (st == nitroState)
        {
            return;
        }
        nitroState = st;
        if (OnNosStateChanged != null)
        {
            OnNosStateChanged(st);
        }
    }

    public void addDetectedPoint(int idx)
    {
        detectedPoints++;
    }

    /// <summary>
    /// A hit never lifts the car off the road.
    /// </summary>
    public void fixRigidVelocityY()
    {
        Vector3 v = rigid.velocity;
        if (v.y > 0)
        {
            v.y = 0;
            rigid.velocity = v;
        }
    }

    public void flashCar(bool on)
    {
        flashing = on;
    }

    public void resetFLFlashState(bool on)
    {
        lightsFlashing = on;
    }

    public void resetProperty(float topKPH, float accel, float steerAngle)
    {
        topSpeedKPH = topKPH;
        acc = accel;
        maxSteerAngle = steerAngle;
    }

    public void readyGo()
    {
        runningForward = trans.forward;
        carAngle = 0;
        SetState(CarState.Run);
    }

    /// <summary>
    /// Puts the car back on the track at the nearest path node, standing and facing the race
    /// direction, aimed at the next node.
    /// </summary>
    public void resetCar()
    {
        XRoadSystem road = XRoadSystem.instance;
        int idx = road.GetNearestPathNode(trans.position, 3);
        trans.position = road.pathNodes[idx].position;
        trans.rotation = road.getRotationOnSpline(road.getPassedTimeOnSpline(trans.position));
        curTargetIdx = road.GetNextIndex(idx);
        rigid.velocity = Vector3.zero;
        rigid.angularVelocity = Vector3.zero;
        flashCar(false);
        setNitroState(NosState.None, false);
        readyGo();
    }

    static bool isPressed(XCarInput input)
    {
        return input != null && input.pressed;
    }

    float steerValue()
    {
        return (inputSteerL ? inputSteerL.inputValue : 0) + (inputSteerR ? inputSteerR.inputValue : 0);
    }

    public void Update()
    {
        float dt = Time.deltaTime;
        if (nitroAccelerating)
        {
            nitroLeft -= dt;
            if (nitroLeft <= 0)
            {
                setNitroState(NosState.None, false);
            }
        }
        if (!isAI)
        {
            // The player drifts by holding brake and a steer button at speed, and ends it by
            // letting either go.
            bool drifting = isPressed(inputBrake) && (isPressed(inputSteerL) || isPressed(inputSteerR));
            if (state == CarState.Run && drifting && currentSpeedKPH > 30)
            {
                SetState(CarState.Drift);
            }
            else if (state == CarState.Drift && !drifting)
            {
                SetState(CarState.DriftOver);
                driftOverAngle = carAngle;
            }
        }
        // In a drift the body turns into the bend; after it the body comes straight again.
        carAngle = Mathf.MoveTowards(carAngle, state == CarState.Drift ? steerValue() * driftAngle : 0, 60 * dt);
        if (state == CarState.DriftOver && carAngle == 0)
        {
            SetState(CarState.Run);
        }
    }

    public void FixedUpdate()
    {
        float dt = Time.deltaTime;
        Vector3 v = rigid.velocity;
        v.y = 0;
        currentSpeed = Vector3.Dot(v, runningForward) < 0 ? -v.magnitude : v.magnitude;
        float top = topSpeedKPH / 3.6f * (nitroState == NosState.Step2 ? 1.4f : nitroState == NosState.Step1 ? 1.2f : 1);
        if (isPressed(inputBrake) && state != CarState.Drift)
        {
            // Braking slows the car, then backs it up at up to a fifth of its top speed.
            currentSpeed = Mathf.MoveTowards(currentSpeed, -top * 0.2f, acc * 2 * dt);
            if (currentSpeed < 0)
            {
                SetState(CarState.Reverse);
            }
        }
        else
        {
            if (state == CarState.Reverse)
            {
                SetState(CarState.Run);
            }
            currentSpeed = Mathf.MoveTowards(currentSpeed, state == CarState.Drift ? top * 0.9f : top, acc * (nitroAccelerating ? 2 : 1) * dt);
        }
        // Turning grows with speed up to 5 m/s; a drift turns half as fast again.
        float turn = steerValue() * maxSteerAngle * 3 * dt * Mathf.Clamp01(Mathf.Abs(currentSpeed) / 5) * (state == CarState.Drift ? 1.5f : 1);
        runningForward = Quaternion.Euler(0, currentSpeed < 0 ? -turn : turn, 0) * runningForward;
        trans.rotation = Quaternion.LookRotation(runningForward) * Quaternion.Euler(0, carAngle, 0);
        // The car moves in the road's plane.
        rigid.velocity = runningForward * currentSpeed;
    }
}
