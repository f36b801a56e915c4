/*
 * Drives a computer-controlled car along the road system's path nodes. It writes a steer value
 * into its input and calls the shared XCarController's Update and FixedUpdate itself. Obstacle
 * cars start inactive, are switched on by checkActived once the leading racer is within range, and
 * resetObstacleCar puts them back at their spawn point and picks a node in their travel direction.
 * Each frame updateTargetNode advances curTargetIdx before autoSteering aims at that node and
 * switches between run, drift and nitro. Collision callbacks keep the car aligned with walls, push
 * it on car contacts and reset it when stuck.
 */
using UnityEngine;
using XUtils;
using System;
using Object = UnityEngine.Object;

public class XAICar:XCar
{

    /// <summary>
    /// Sine of the bearing to the target node from the previous autoSteering call, compared against
    /// the new one while drifting.
    /// </summary>
    private float lastSinA;
    /// <summary>
    /// Random sideways offset in -10..9 (integer Random.Range excludes the upper bound), added to
    /// the target node's local x so the aim point moves off the node's centre.
    /// </summary>
    private int curOffsetLocalX;
    /// <summary>
    /// Spawn position captured in Start and restored by resetObstacleCar(true).
    /// </summary>
    private Vector3 originPos;
    /// <summary>
    /// While false, Update only polls checkActived and FixedUpdate skips the physics step.
    /// </summary>
    private bool actived = false;
    /// <summary>
    /// Squared activation distance compared with sqrMagnitude; it is replaced by activeDis squared
    /// on resetObstacleCar(true).
    /// </summary>
    private float sqrActiveDis = 10000;
    /// <summary>
    /// Limits the pass-by horn to one play per activation; cleared by resetObstacleCar.
    /// </summary>
    private bool passbySndPlayed;
    private float sqrPathNodeDetectDis;

    /// <summary>
    /// Seconds spent facing more than 130 degrees away from the target node. It is only cleared
    /// when it passes 2 seconds, so separate spells add up.
    /// </summary>
    private float reverseTime;

    /// <summary>
    /// Steering goes through the right input alone, with the left input null, so one signed value
    /// from autoSteering (-1, 0 or 1) carries both directions. The back-reference carEngine.car
    /// links the controller to this car.
    /// </summary>
    void Awake()
    {
        trans = transform;
        rigid = trans.GetComponent<Rigidbody>();
        carEngine = GetComponent<XCarController>();
        carEngine.inputSteerL = null;
        carEngine.inputSteerR = steerInput;
        carEngine.inputBrake = brakeInput;
        carEngine.isAI = true;
        if (obstacleAI)
        {
            actived = false;
        }
        else
        {
            actived = true;
        }
        carEngine.car = this;
    }



	/// <summary>
	/// Runs after Awake, which must already have cached trans and carEngine because resetPos uses
	/// both.
	/// </summary>
	void Start () {
	    if (roadSystem == null)
	        roadSystem = XRoadSystem.instance;
	    originPos = trans.position;
        // Squared once here so updateTargetNode can compare against sqrMagnitude without a square
        // root.
        sqrPathNodeDetectDis = pathNodeDetectDistance * pathNodeDetectDistance;
        resetPos();

	}
	
	void Update ()
	{
	    if (GameUI.gamePause || !GameUI.isReady)
	        return;
        if (!actived)
        {
            checkActived();
            return;
        }
        // The target is advanced before steering so autoSteering aims at the node that is still
        // ahead, and the controller update runs last on the new steer value.
        updateTargetNode();
	    autoSteering();
        if (obstacleAI && !passbySndPlayed)
            checkPassbySnd();
	    carEngine.Update();
	    
	}




    void FixedUpdate()
    {
        // The physics step is also skipped while a player hit is in progress; OnCollisionExit
        // clears that flag 0.3 seconds after contact ends.
        if (GameUI.gamePause || !GameUI.isReady || !actived || hittingByPlayer)
            return;
        carEngine.FixedUpdate();
    }


    void OnCollisionEnter(Collision colInfo)
    {
        if (!enabled)
            return;
        // Wall hit: the car is snapped parallel to the wall and its speed is cut according to how
        // steeply it struck.
        if (colInfo.gameObject.CompareTag("RoadSide"))
        {
            hittedRoadSide = true;
            // dir points into the wall; crossing it with up gives a direction along the wall, and
            // the sign closer to the current heading is kept.
            Vector3 dir = -colInfo.contacts[0].normal;
            float angle = Vector3.Angle(dir, trans.forward);
            Vector3 crossVector = Vector3.Cross(dir, Vector3.up);

            var angle1 = Vector3.Angle(crossVector, trans.forward);
            var angle2 = Vector3.Angle(-crossVector, trans.forward);
            if (angle1 < angle2)
            {
                trans.forward = crossVector;
            }
            else
            {
                trans.forward = -crossVector;
            }
            carEngine.runningForward = trans.forward;
            // Angle is measured from the into-wall direction, so a head-on hit (0 degrees) zeroes
            // velocity, while a graze 10 degrees off the wall (80 degrees) keeps about 98 percent.
            rigid.velocity *= Mathf.Sin(angle * Mathf.Deg2Rad);
            
            // An active drift ends as DriftOver, storing the car angle at the moment of impact.
            if(carEngine.state == XCarController.CarState.Drift)
            {
                carEngine.SetState(XCarController.CarState.DriftOver);
                carEngine.driftOverAngle = carEngine.carAngle;
            }
            rigid.angularVelocity = Vector3.zero;
            fixLocalEulerAngle();
            carEngine.fixRigidVelocityY();
            hittingByPlayer = false;
        }else if (colInfo.gameObject.layer == carEngine.carNormalLayer)
        {
            hittedCar = true;
            Vector3 vel = rigid.velocity;
            // dot is the cosine between own velocity and relative velocity, so the push along the
            // relative velocity is largest when they line up and reverses when they oppose.
            float dot = Mathf.Cos(Vector3.Angle(vel, colInfo.relativeVelocity) * Mathf.Deg2Rad);
            vel += colInfo.relativeVelocity.normalized * HIT_CAR_FIX_FORCE * dot;
            rigid.velocity = vel;
            carEngine.currentSpeed += HIT_CAR_FIX_FORCE * dot;
            XPlayerCar pCar = colInfo.gameObject.GetComponent<XPlayerCar>();
            if (pCar != null)
            {
                hittingByPlayer = true;
                // When the player's car hits while dot is positive, the player keeps 80 percent of
                // its speed and this car gains 25 percent; an obstacle car additionally cuts the
                // player to 70 percent.
                if (dot > 0)
                {
                    pCar.rigid.velocity *= 0.8f;
                    pCar.getCarEngine().currentSpeed *= 0.8f;
                    carEngine.currentSpeed *= 1.25f;
                    rigid.velocity *= 1.25f;
                }
                if (obstacleAI)
                {
                    pCar.rigid.velocity *= 0.7f;
                    pCar.getCarEngine().currentSpeed *= 0.7f;
                }
            }
            if(obstacleAI)
            {
                // An obstacle car starts flashing one second after the hit and is hidden by
                // resetObstacleCar(false) one second after that.
                StartCoroutine(DelayInvoke.start(()=>{
                    carEngine.flashCar(true);
                    StartCoroutine(DelayInvoke.start(()=>{
                        resetObstacleCar(false);
                    }, 1f));
                }, 1f));
            }
            else
            {
                // Racing cars have their spin damped to 20 percent instead.
                rigid.angularVelocity *= 0.2f;
            }
            
            if(carEngine.state == XCarController.CarState.Drift)
            {
                carEngine.SetState(XCarController.CarState.DriftOver);
                carEngine.driftOverAngle = carEngine.carAngle;
            }
            fixLocalEulerAngle();
            carEngine.fixRigidVelocityY();
        }
    }

    void OnCollisionStay(Collision colInfo)
    {
        if (!enabled)
            return;

        if (colInfo.gameObject.CompareTag("RoadSide"))
        {
            hittedRoadSide = true;
            Vector3 dir = -colInfo.contacts[0].normal;
            float angle = Vector3.Angle(dir, trans.forward);
            Vector3 crossVector = Vector3.Cross(dir, Vector3.up);

            var angle1 = Vector3.Angle(crossVector, trans.forward);
            var angle2 = Vector3.Angle(-crossVector, trans.forward);
            if (angle1 < angle2)
            {
                trans.forward = crossVector;
            }
            else
            {
                trans.forward = -crossVector;
            }
            carEngine.runningForward = trans.forward;
            // While touching a wall, velocity keeps its magnitude but is redirected along the
            // wall, unlike the speed cut applied on first contact.
            rigid.velocity = carEngine.runningForward * rigid.velocity.magnitude;

            // Counts slow wall contacts; enough of them in a row resets the car.
            checkStayHitRoadSide(colInfo.relativeVelocity.sqrMagnitude);
            rigid.angularVelocity = Vector3.zero;
            fixLocalEulerAngle();
            carEngine.fixRigidVelocityY();
        }else if (colInfo.gameObject.layer == carEngine.carNormalLayer)
        {
            hittedCar = true;
            
            // Counts each car-contact callback; OnCollisionExit sets it back to zero.
            stayHitCount++;
            // More than 30 consecutive car-contact frames while also touching a wall counts as
            // pinned; the car is flashed and reset after one second, once until that reset.
            if(hittedRoadSide && stayHitCount > 30)
            {
                if (carEngine.flashing)
                    return;
                carEngine.flashCar(true);
                StartCoroutine(DelayInvoke.start(() =>
                {
                    carEngine.resetCar();   
                } , 1f));
                
                return;
            }
            Vector3 vel = rigid.velocity;
            float dot = Mathf.Cos(Vector3.Angle(vel, colInfo.relativeVelocity) * Mathf.Deg2Rad);
            vel += colInfo.relativeVelocity.normalized * HIT_CAR_FIX_FORCE * dot;
            rigid.velocity = vel;
            carEngine.currentSpeed += HIT_CAR_FIX_FORCE * dot;
            if (obstacleAI)
            {
            }
            else
            {
                rigid.angularVelocity *= 0.2f;
            }
            fixLocalEulerAngle();
            carEngine.fixRigidVelocityY();
        }
    }

    void OnCollisionExit(Collision colInfo)
    {
        if (!enabled)
            return;
        // Only wall contacts and objects with an XCarController clear the hit state, and a drift
        // in progress is left running.
        if (colInfo.gameObject.CompareTag("RoadSide") || colInfo.gameObject.GetComponent<XCarController>() != null)
        {
            if(carEngine.state != XCarController.CarState.Drift && carEngine.state != XCarController.CarState.DriftOver)
                carEngine.SetState(XCarController.CarState.Run);
            
            carEngine.stayHitRoadSideCount = 0;
            Vector3 vel = rigid.velocity;
            // A small downward speed is set as contact ends.
            vel.y = -0.5f;
            rigid.velocity = vel;
            stayHitCount = 0;
            hittedCar = false;
            hittedRoadSide = false;
            rigid.angularVelocity = Vector3.zero;
            fixLocalEulerAngle();
        }
        if (hittingByPlayer)
        {
            DelayInvoke.delayDo(()=>{
                hittingByPlayer = false;
            }, 0.3f);
        }
    }

    /// <summary>
    /// Steers toward the target node by the sine of its bearing and picks the drive state from the
    /// heading angle.
    /// </summary>
    private void autoSteering()
    {
        Transform obj = roadSystem.pathNodes[carEngine.curTargetIdx];
        Vector3 localPos = trans.InverseTransformPoint(obj.position);
        localPos.x += curOffsetLocalX;
        float dis = localPos.magnitude;
        // sinA is the local x over distance, the sine of the bearing. Example: node at local x 3,
        // z 20 with offset -5 gives x -2, distance about 20.1, sinA about -0.0995, inside the 0.1
        // dead zone, so steer stays 0.
        float sinA = localPos.x / dis;
        float steer = 0;
        if (sinA > 0.1f)
            steer = 1f;
        else if (sinA < -0.1f)
            steer = -1;
        if (carEngine.state == XCarController.CarState.Drift)
        {
            // While drifting, steering is released when the bearing is nearly straight or when
            // Tools.FloatFlagEqual reports sinA and lastSinA unequal.
            if(Mathf.Abs(sinA) < 0.1f || !Tools.FloatFlagEqual(sinA, lastSinA))
                steer = 0;
        }

        steerInput.inputValue = steer;
        lastSinA = sinA;

        
        float angle = Vector3.Angle(trans.forward, obj.position - trans.position);
        // Above 130 degrees the car is treated as facing backwards: after 2 accumulated seconds it
        // is reset, and any drift is cancelled.
        if (angle > 130)
        {
            reverseTime += Time.deltaTime;
            if (reverseTime > 2)
            {
                reverseTime = 0;
                carEngine.resetCar();
            }
                
            if(carEngine.state == XCarController.CarState.Drift || carEngine.state == XCarController.CarState.DriftOver)
                carEngine.SetState(XCarController.CarState.Run);

        }else if (angle > 25)
        {

            {
                if (
                    carEngine.state != XCarController.CarState.Drift &&
                    carEngine.state != XCarController.CarState.DriftOver)
                {
                    // Between 25 and 130 degrees a drift starts only above 50 km/h and away from
                    // walls, and nitro is cleared; a drift already running is ended if the car is
                    // against a wall.
                    if (carEngine.currentSpeedKPH > 50f && !hittedRoadSide)
                    {
                        carEngine.SetState(XCarController.CarState.Drift);
                        carEngine.setNitroState(XCarController.NosState.None, false);
                    }

                }else if (hittedRoadSide)
                {
                    carEngine.SetState(XCarController.CarState.Run);
                }
            }
        }
        else if (angle < 15)
        {
            // Below 15 degrees a drift ends, and nitro step 1 starts if the car is off the wall
            // and nitro is idle. Between 15 and 25 degrees the state is left as it is.
            if (
                carEngine.state == XCarController.CarState.Drift ||
                carEngine.state == XCarController.CarState.DriftOver)
            {
                carEngine.SetState(XCarController.CarState.Run);
                if(!hittedRoadSide && carEngine.nitroState == XCarController.NosState.None)
                    carEngine.setNitroState(XCarController.NosState.Step1, false);
            }

                
        }
    }

    public override void resetPos()
    {
        
        // The rotation comes from the spline point nearest the current position.
        Vector3 targetEulerAngle = roadSystem.getRotationOnSpline (roadSystem.getPassedTimeOnSpline (trans.position)).eulerAngles;
        // Obstacle cars are turned 180 degrees when their clockwise flag matches the road's
        // antiClockwise flag, that is when they travel against the road's own direction.
        if (obstacleAI)
        {
            if (roadSystem.antiClockwise) {
                if (clockwise)
                    targetEulerAngle.y += 180;
            } else {
                if (!clockwise)
                    targetEulerAngle.y += 180;
            }
            trans.eulerAngles = targetEulerAngle;
        }
        carEngine.curTargetIdx = roadSystem.GetNearestPathNode (trans.position, 3);
        updateTargetNode();
        // localPos.z below zero means the chosen node lies behind the car.
        Vector3 localPos = trans.InverseTransformPoint (roadSystem.pathNodes [carEngine.curTargetIdx].position);
        if (obstacleAI)
        {
            // For obstacle cars one step is taken toward the node ahead, and which neighbour that
            // is depends on both the car's and the road's direction.
            if (clockwise) {
                if (localPos.z < 0) {
                    if (roadSystem.antiClockwise) {
                        carEngine.curTargetIdx = roadSystem.GetPrevIndex(carEngine.curTargetIdx);
                    } else {
                        carEngine.curTargetIdx = roadSystem.GetNextIndex(carEngine.curTargetIdx);
                    }

                }
            }
            else
            {
                if (localPos.z < 0) {
                    if (roadSystem.antiClockwise) {
                        carEngine.curTargetIdx = roadSystem.GetNextIndex(carEngine.curTargetIdx);
                    } else {
                        carEngine.curTargetIdx = roadSystem.GetPrevIndex(carEngine.curTargetIdx);
                    }

                }
            }
        }
        else
        {
            // Racing cars step forward while the node after the current one is still behind, up to
            // four steps in total.
            if (localPos.z < 0)
            {
                carEngine.curTargetIdx = roadSystem.GetNextIndex(carEngine.curTargetIdx);
                localPos = trans.InverseTransformPoint (roadSystem.pathNodes [roadSystem.GetNextIndex (carEngine.curTargetIdx)].position);
                if (localPos.z < 0)
                {
                    carEngine.curTargetIdx = roadSystem.GetNextIndex(carEngine.curTargetIdx);
                    localPos = trans.InverseTransformPoint(roadSystem.pathNodes[roadSystem.GetNextIndex(carEngine.curTargetIdx)].position);
                    if (localPos.z < 0)
                    {
                        carEngine.curTargetIdx = roadSystem.GetNextIndex(carEngine.curTargetIdx);
                        localPos = trans.InverseTransformPoint(roadSystem.pathNodes[roadSystem.GetNextIndex(carEngine.curTargetIdx)].position);
                        if (localPos.z < 0)
                        {
                            carEngine.curTargetIdx = roadSystem.GetNextIndex(carEngine.curTargetIdx);
                        }
                    }
                }
            }
        }
        curOffsetLocalX = UnityEngine.Random.Range(-10, 10);
    }

    /// <summary>
    /// Advances the target when the car comes within pathNodeDetectDistance, records the reached
    /// node through addDetectedPoint and rolls a new sideways offset.
    /// </summary>
    private void updateTargetNode()
    {
        Transform obj = roadSystem.pathNodes[carEngine.curTargetIdx];
        if ((obj.position - trans.position).sqrMagnitude < sqrPathNodeDetectDis)
        {
            carEngine.addDetectedPoint(carEngine.curTargetIdx);
            int lastIdx = carEngine.curTargetIdx;
            carEngine.curTargetIdx = roadSystem.GetNextIndex(carEngine.curTargetIdx);
            curOffsetLocalX = UnityEngine.Random.Range(-10, 10);
            // For obstacle cars, a move of more than one index, or a move against the expected
            // direction (down for clockwise, up otherwise), is replaced by the neighbour of
            // lastIdx chosen from the road direction. Example: clockwise, lastIdx 4, next index 5,
            // which is kept.
            if (obstacleAI)
            {
                if (clockwise) {
                    if(Mathf.Abs(lastIdx - carEngine.curTargetIdx) > 1 || (carEngine.curTargetIdx < lastIdx && !(carEngine.curTargetIdx == 0 && lastIdx == roadSystem.pathNodes.Length - 1)))
                    {
                        if (roadSystem.antiClockwise) {
                            carEngine.curTargetIdx = roadSystem.GetPrevIndex(lastIdx);
                        } else {
                            carEngine.curTargetIdx = roadSystem.GetNextIndex(lastIdx);
                        }

                    }

                } else {
                    if(Mathf.Abs(lastIdx - carEngine.curTargetIdx) > 1 || (carEngine.curTargetIdx > lastIdx && !(carEngine.curTargetIdx == (roadSystem.pathNodes.Length - 1) && lastIdx == 0)))
                    {
                        if (roadSystem.antiClockwise) {
                            carEngine.curTargetIdx = roadSystem.GetNextIndex(lastIdx);
                        } else {
                            carEngine.curTargetIdx = roadSystem.GetPrevIndex(lastIdx);
                        }

                    }
                }
            }
        }
    }


    public override void resetObstacleCar(bool show)
    {
        // Deactivates first; a shown car therefore still waits in Update until checkActived finds
        // the leader close enough.
        actived = false;
        carEngine.resetFLFlashState(false);
        passbySndPlayed = false;
        carEngine.flashCar(false);
        enabled = show;
        if (show)
        {
            trans.position = originPos;
            sqrActiveDis = activeDis * activeDis;
            carEngine.resetProperty (topSpeedKPH, maxAcc, maxSteerAngle);
            // resetPos runs after the position is restored and the engine properties are reset, so
            // the target node is picked from the spawn point.
            resetPos ();

            carEngine.readyGo ();

            // Only yaw is kept; pitch and roll are levelled and all motion is cleared.
            Vector3 angle = trans.eulerAngles;
            angle.x = 0;
            angle.z = 0;
            trans.eulerAngles = angle;
            rigid.velocity = Vector3.zero;
            rigid.angularVelocity = Vector3.zero;
        }
        // The GameObject is deactivated when hidden and reactivated when shown.
        gameObject.SetActive(show);
    }

    /// <summary>
    /// Advances the target one node, rewires inputs as Awake does, and enables the component in the
    /// Run state. The actived flag is left unchanged.
    /// </summary>
    public void activeAI()
    {
        if (roadSystem == null)
        {
            roadSystem = XRoadSystem.instance;
        }
        carEngine.curTargetIdx = roadSystem.GetNextIndex(carEngine.curTargetIdx);
        carEngine.inputSteerL = null;
        carEngine.inputSteerR = steerInput;
        carEngine.inputBrake = brakeInput;
        carEngine.isAI = true;
        carEngine.SetState(XCarController.CarState.Run);
        enabled = true;
    }

    private void checkActived()
    {
        // Distance is measured to the first racer in the ranked list.
        if(Vector3.SqrMagnitude(trans.position - RaceScene.instance.getAllRankedRacers()[0].trans.position) < sqrActiveDis)
        {
            // resetObstacleCar(true) clears actived and the flash state, so both must be set again
            // after it.
            resetObstacleCar(true);
            actived = true;
            carEngine.resetFLFlashState(true);
        }
    }


    private void checkPassbySnd()
    {
        // 40 * 30 is 1200 squared units, a radius of about 34.6.
        if(Vector3.SqrMagnitude(trans.position - RaceScene.instance.playerCarEngine.trans.position) < 40 * 30)
        {
            passbySndPlayed = true;
            AudioPlayer.instance.playSound(XGlobal.GameSound.Passby_car_horn.ToString());
        }
    }
}
