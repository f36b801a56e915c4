/*
 * Base car component holding tuning values, input references and collision flags read by
 * subclasses and XCarController. It also provides helpers that level the body and reset a car
 * pinned against a wall. resetPos and resetObstacleCar are empty here and are overridden by
 * XAICar.
 */
using UnityEngine;

[RequireComponent(typeof(XCarController))]
public class XCar : MonoBehaviour
{
    public XCarInput steerInput;
    public XCarInput brakeInput;
    public XCarInput nosInput;
    public bool obstacleAI;
    public bool hittedCar;
    public bool hittedRoadSide;
    public int stayHitCount;
    public bool hittingByPlayer;
    public float HIT_CAR_FIX_FORCE = 1;
    public float pathNodeDetectDistance = 35;
    public bool clockwise = true;
    public bool detectable = true;
    public float topSpeedKPH = 200;
    public float maxAcc = 5;
    public float maxSteerAngle = 30;
    public float activeDis = 100;
    public Rigidbody rigid;
    protected Transform trans;
    protected XCarController carEngine;
    protected XRoadSystem roadSystem;

    public virtual void resetPos()
    {
        
    }

    public virtual void resetObstacleCar(bool show)
    {
        
    }

    /// <summary>
    /// Clamps the body's tilt. Example: pitch 0 gives DeltaAngle -2, so pitch becomes -2, while
    /// pitch -5 is kept. Roll 5 becomes 2 and roll -5 becomes -2.
    /// </summary>
    public void fixLocalEulerAngle()
    {
        Vector3 eulerAngle = trans.localEulerAngles;
        if (Mathf.DeltaAngle(eulerAngle.x, -2) < 0)
            eulerAngle.x = -2;
        float deltaZAngle = Mathf.DeltaAngle(eulerAngle.z, 0);
        if (deltaZAngle < -2)
        {
            eulerAngle.z = 2;
        }
        else if (deltaZAngle > 2)
        {
            eulerAngle.z = -2;
        }
        trans.localEulerAngles = eulerAngle;
    }

    public void checkStayHitRoadSide(float relativeSqrMagnitude)
    {
        // Contact with a relative speed squared below 50 (about 7.07 units per second) counts as
        // stuck and cancels active nitro, while faster contact clears the count; 60 stuck calls in
        // a row reset the car.
        if (relativeSqrMagnitude < 50)
        {
            carEngine.stayHitRoadSideCount++;
            if (carEngine.nitroAccelerating)
            {
                carEngine.setNitroState(XCarController.NosState.None, false);
            }
        }
        else
        {
            carEngine.stayHitRoadSideCount = 0;
        }
        if (carEngine.stayHitRoadSideCount >= 60)
        {
            carEngine.stayHitRoadSideCount = 0;
            carEngine.resetCar();
        }
    }

    public XCarController getCarEngine()
    {
        return carEngine;
    }

    
}
