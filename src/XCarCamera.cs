/*
 * Chase camera that follows carEngine, defaulting to the player's car. Update widens the field of
 * view with speed. LateUpdate places the camera behind the car along a smoothed yaw and height, at
 * a distance that depends on the nitro stage. Nitro state events fade the radial blur in or out,
 * and three CameraSet presets are chosen by the mode stored in LocalDB.
 */
using UnityEngine;
using XUtils;

/// <summary>
/// camera follow play car
/// </summary>
public class XCarCamera : MonoBehaviour
{
    [System.Serializable]
    public class CameraSet
    {
        public float distance = 6;
        public float height = 2.5f;
        public float heightOffset = 1.5f;
        public float heightFollowSpeed = 10;
        public float rotationFollowSpeed = 2.5f;
        public float minimumFOV = 50;
        public float maximumFOV = 55;
        public float nitro1Distance = 6.5f;
        public float nitro1DisSpeed = 4f;
        public float nitro2Distance = 7;
        public float nitro2DisSpeed = 5f;
    }

    public static XCarCamera instance;

    public XCarController carEngine;
    public Transform[] completeFx;
    private Transform trans;
    private Rigidbody carRigid;
    public CameraSet[] cameraModeSet = new CameraSet[3];
    private CC_RadialBlur radialBlur;
    private float curDis = 0;
    private float curMaxFOV;
    private float curFovVelocity;
    private Camera sceneCam;
    private CameraMode curMode;
    private CameraSet curSet;
    public enum CameraMode
    {
        Mode1,
        Mode2,
        Mode3
    }
    void Awake()
    {
        trans = transform;
        instance = this;
        // The GameAudio prefab is spawned as a child of the camera.
        Tools.Instantiate(Resources.Load<GameObject>("GameAudio"), trans, Vector3.zero);
    }


    void Start()
    {
        if (null == carEngine)
            carEngine = RaceScene.instance.playerCarEngine;
        carRigid = carEngine.GetComponent<Rigidbody>();
        sceneCam = trans.Find("SceneCamera").GetComponent<Camera>();
        radialBlur = sceneCam.transform.GetComponent<CC_RadialBlur>();
        if (radialBlur != null)
            radialBlur.enabled = false;
        // Removing the handler before adding it keeps exactly one subscription of this handler.
        carEngine.OnNosStateChanged -= OnNosStateChanged;
        carEngine.OnNosStateChanged += OnNosStateChanged;
        // Missing sets fall back to defaults so every CameraMode index is valid.
        if (cameraModeSet == null || cameraModeSet.Length < 3)
        {
            System.Array.Resize(ref cameraModeSet, 3);
            for (int i = 0; i < 3; i++)
            {
                if (cameraModeSet[i] == null)
                    cameraModeSet[i] = new CameraSet();
            }
        }
        updateModeSet(intToMode(LocalDB.camMode));
    }

    void Update()
    {
        if (!carEngine || !GameUI.isReady)
            return;
        curMaxFOV = curSet.maximumFOV;
        // The lerp factor is speed times 0.02, so maximum FOV is reached at 50 units per second.
        // With the defaults, 25 units per second gives 52.5, approached by SmoothDamp over about
        // 0.3 seconds.
        float wishFieldOfView = Mathf.Lerp(curSet.minimumFOV, curMaxFOV, carRigid.velocity.magnitude * 0.02f);
        wishFieldOfView = Mathf.SmoothDamp(sceneCam.fieldOfView, wishFieldOfView, ref curFovVelocity, 0.3f);
        sceneCam.fieldOfView = wishFieldOfView;
    }

    void LateUpdate()
    {
        if (!carEngine || !carRigid || !GameUI.isReady)
            return;
        Quaternion targetRotateQuaternion = carEngine.trans.rotation;
        Vector3 velocity = carRigid.velocity;
        velocity.y = 0;
        // The camera heading follows the horizontal velocity above 2 units per second and the
        // car's rotation otherwise. While drifting it goes 30 percent of the way toward the
        // velocity, and in reverse it uses the car's yaw.
        if (velocity.sqrMagnitude > 4)
        {
            targetRotateQuaternion = Quaternion.LookRotation(velocity);
        }
        float targetCameraAngle, targetCameraRotY, targetH;
        if (carEngine.state == XCarController.CarState.Drift || carEngine.state == XCarController.CarState.DriftOver)
        {
            Quaternion v = Quaternion.Slerp(carEngine.trans.rotation, targetRotateQuaternion, 0.3f);
            targetCameraAngle = v.eulerAngles.y;
        }
        else
        {
            targetCameraAngle = targetRotateQuaternion.eulerAngles.y;
        }
        if (carEngine.state == XCarController.CarState.Reverse)
        {
            targetCameraAngle = carEngine.trans.eulerAngles.y;
        }
        targetCameraRotY = trans.eulerAngles.y;
        targetH = trans.position.y;
        // Yaw and height move a fraction of the remaining gap each frame, scaled by deltaTime.
        targetCameraRotY = Mathf.LerpAngle(targetCameraRotY, targetCameraAngle, curSet.rotationFollowSpeed * Time.deltaTime);
        targetH = Mathf.Lerp(targetH, carEngine.trans.position.y + curSet.height, curSet.heightFollowSpeed * Time.deltaTime);

        // With nitro off, the distance eases back at nitro1DisSpeed.
        if (carEngine.nitroState == XCarController.NosState.None)
        {
            curDis = Mathf.Lerp(curDis, curSet.distance, curSet.nitro1DisSpeed * Time.deltaTime);
        }
        else if (carEngine.nitroState == XCarController.NosState.Step1)
        {
            curDis = Mathf.Lerp(curDis, curSet.nitro1Distance, curSet.nitro1DisSpeed * Time.deltaTime);
        }
        else
        {
            curDis = Mathf.Lerp(curDis, curSet.nitro2Distance, curSet.nitro2DisSpeed * Time.deltaTime);
        }
        Quaternion rot = Quaternion.Euler(0, targetCameraRotY, 0);
        Vector3 targetPos = carEngine.trans.position - (rot * Vector3.forward) * curDis;
        targetPos.y = targetH;
        trans.position = targetPos;
        // Mode3 uses a fixed 9.5 degree pitch along the yaw, while the other modes look at a point
        // heightOffset above the car with roll removed.
        if (curMode == CameraMode.Mode3)
        {
            trans.rotation = rot;
            targetPos = trans.eulerAngles;
            targetPos.x = 9.5f;
            trans.eulerAngles = targetPos;

        }
        else
        {
            trans.LookAt(new Vector3(carEngine.trans.position.x, carEngine.trans.position.y + curSet.heightOffset, carEngine.trans.position.z));
            trans.eulerAngles = new Vector3(trans.eulerAngles.x, trans.eulerAngles.y, 0);
        }
    }


    void OnNosStateChanged(XCarController.NosState st)
    {
        switch (st)
        {
            case XCarController.NosState.None:
                // With nitro off, a visible blur fades amountNum to zero over radialBlur.time and
                // is then disabled.
                if (radialBlur != null && radialBlur.enabled)
                {
                    Go.killAllTweensWithTarget(radialBlur);
                    Go.to(radialBlur, radialBlur.time, new GoTweenConfig().floatProp("amountNum", 0, false))
                        .setOnCompleteHandler(c =>
                        {
                            radialBlur.enabled = false;
                        });
                }
                break;
            case XCarController.NosState.Step1:
            case XCarController.NosState.Step2:
                // Blur turns on only if the player has enabled it in settings. It starts from zero
                // and fades up to maxAmount.
                // A fade-out still running is stopped and the blur fades back up from where it is.
                if (radialBlur != null && LocalDB.blurState)
                {
                    Go.killAllTweensWithTarget(radialBlur);
                    if (!radialBlur.enabled)
                        radialBlur.amount = 0;
                    radialBlur.enabled = true;
                    Go.to(radialBlur, radialBlur.time, new GoTweenConfig().floatProp("amountNum", radialBlur.maxAmount, false));
                }
                break;
        }
    }

    /// <summary>
    /// shake camera
    /// </summary>
    public void shakeCam(Vector3 shakePos, float shakeTime = 0.2f)
    {

        // Any running shake is stopped first, and on completion the camera is put back at its
        // parent's origin.
        Go.killAllTweensWithTarget(sceneCam.transform);
        Go.to(sceneCam.transform, shakeTime, new GoTweenConfig().shake(shakePos, GoShakeType.Position, 1, true))
                .setOnCompleteHandler(c =>
                {
                    sceneCam.transform.localPosition = Vector3.zero;
                });
    }

    public void showCompleteFx()
    {
        GameUI.instance.showCompleteFx(completeFx);
    }

    public void changeCamMode()
    {
        // Cycles Mode1, Mode2, Mode3 and back to Mode1, because intToMode maps 3 to Mode1, and
        // stores the result in LocalDB.
        int nextMode = (int)curMode;
        nextMode++;
        updateModeSet(intToMode(nextMode));
        LocalDB.updateCamMode((int)curMode);
    }


    /// <summary>
    /// Any value outside 0 to 2 maps to Mode1.
    /// </summary>
    CameraMode intToMode(int mode)
    {
        switch (mode)
        {
            case 0:
                return CameraMode.Mode1;
                
            case 1:
                return CameraMode.Mode2;
                
            case 2:
                return CameraMode.Mode3;
                
            default:
                return CameraMode.Mode1;
        }
    }

    void updateModeSet(CameraMode mode)
    {
        curMode = mode;
        curSet = cameraModeSet[(int)mode];
        curMaxFOV = curSet.maximumFOV;
        // Distance snaps to the preset at once rather than easing toward it.
        curDis = curSet.distance;
    }

}
