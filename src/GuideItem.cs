using UnityEngine;

/// <summary>
/// A guide step. While it is shown the player is forced through it: only interactable buttons take
/// presses.
/// </summary>
public class GuideItem : MonoBehaviour
{
    public enum GuideType
    {
        Drift,
        Nitro
    }

    public static bool forceGuiding;
    public static GuideType curGuideType;
    public GuideType guideType;

    void OnEnable()
    {
        forceGuiding = true;
        curGuideType = guideType;
    }

    void OnDisable()
    {
        forceGuiding = false;
    }
}
