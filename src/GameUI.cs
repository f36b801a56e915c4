using UnityEngine;

/// <summary>
/// The race screen. isReady is set when the race starts; both flags start cleared in each race.
/// </summary>
public class GameUI : MonoBehaviour
{
    public static bool isReady;
    public static bool gamePause;
    public static GameUI instance;

    void Awake()
    {
        instance = this;
        isReady = false;
        gamePause = false;
    }

    /// <summary>
    /// Hides the shown guide step, which ends the forced guiding.
    /// </summary>
    public void hideGuide()
    {
        GuideItem guide = FindObjectOfType<GuideItem>();
        if (guide != null)
        {
            guide.gameObject.SetActive(false);
        }
    }

    public void showCompleteFx(Transform[] fx)
    {
        foreach (Transform t in fx)
        {
            t.gameObject.SetActive(true);
        }
    }
}
