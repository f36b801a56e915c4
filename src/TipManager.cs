/*
 * Shows and hides popup tips through one scene-wide instance. Callers pass a mode and a payload to
 * the static showTip, which casts the payload and opens the matching panel. Button handlers close
 * panels and then open the shop, a rating request or a suggestion panel. The get-car, pay, rate
 * and suggestion panels share one mask object, so closing any of them turns the mask off even if
 * another is still open. The normal tip has no mask and hides itself after 2.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipManager : MonoBehaviour
{
    public enum TipMode
    {
        None,
        Normal,
        GetCar,
        PayPush,
        RatePush
    }
    public Transform normalTip;
    public Transform getCarTip;
    public Transform payPushTip;
    public Transform ratePushTip;
    public Transform suggestion;
    public static TipManager instance;
    private GameObject maskBtn;

    /// <summary>
    /// Each Awake overwrites the static instance, so the latest one wins. When a MaskBtn child
    /// exists, the mask starts hidden.
    /// </summary>
    void Awake()
    {
        instance = this;
        Transform t = transform.Find("MaskBtn");
        if (t != null)
        {
            maskBtn = t.gameObject;
            maskBtn.SetActive(false);
        }
        enabled = false;
    }

    /// <summary>
    /// The payload type must match the mode: a string for Normal and PayPush, and a boxed int car
    /// index for GetCar. A mismatch throws on the cast. RatePush ignores the payload, and None does
    /// nothing.
    /// </summary>
    public static void showTip(TipMode type, object obj)
    {
        if (instance == null)
        {
            return;
        }
        switch (type)
        {
            case TipMode.Normal:
                instance.setNormalTip(true, (string)obj);
                break;
            case TipMode.GetCar:
                instance.setGetCarTip(true, (int)obj);
                break;
            case TipMode.PayPush:
                instance.setPayPushTip(true, (string)obj);
                break;
            case TipMode.RatePush:
                instance.setRatePushTip(true);
                break;
        }
    }

    private void setNormalTip(bool show, string content)
    {
        if (normalTip == null)
        {
            return;
        }
        // Killing the earlier tween stops its completion handler from hiding this new tip too
        // early. Switching the object off first makes SetActive(show) run its OnEnable callbacks
        // again.
        Go.killAllTweensWithTarget(normalTip);
        if (normalTip.gameObject.activeSelf) 
        {
            normalTip.gameObject.SetActive(false);
        }
        normalTip.gameObject.SetActive(show);
        if (show && content != null)
        {
            normalTip.Find("Text").GetComponent<Text>().text = content;
            // The empty tween config works as a 2.5 second timer whose completion hides the tip.
            // With null content, the tip stays up showing its old text.
            Go.to(normalTip, 2.5f, new GoTweenConfig()).setOnCompleteHandler(c => { normalTip.gameObject.SetActive(false); });
        }
    }

    private void setGetCarTip(bool show, int carIdx)
    {
        if (getCarTip == null)
        {
            return;
        }
        if (maskBtn != null)
        {
            maskBtn.SetActive(show); 
        }
        getCarTip.gameObject.SetActive(show);
        // carIdx selects the car config, and its carRangeId indexes the range sprite array.
        // Passing -1 only hides the tip.
        if (show && carIdx >= 0)
        {
            getCarTip.Find("carkey/levels").GetComponent<Image>().sprite = XGlobal.instance.carRangeImg[XGameConfigs.instance.cars[carIdx].carRangeId];
            getCarTip.Find("Image/Text").GetComponent<Text>().text = XGameConfigs.instance.cars[carIdx].name;
        }
    }

    private void setPayPushTip(bool show, string content)
    {
        if (payPushTip == null)
        {
            return;
        }
        if (maskBtn != null)
        {
            maskBtn.SetActive(show); 
        }
        if (show && content != null)
        {
        }
        payPushTip.gameObject.SetActive(show);
    }

    private void setRatePushTip(bool show)
    {
        if (ratePushTip == null)
        {
            return;
        }
        if (maskBtn != null)
        {
            maskBtn.SetActive(show); 
        }
        ratePushTip.gameObject.SetActive(show);
    }

    public void onGetCarTipOk()
    {
        setGetCarTip(false, -1);
    }

    public void goToGetVip()
    {
        setPayPushTip(false, null);
        MsgFacade.sendMsg(MsgFacade.MsgType.ShowShopDlg, ShopDlg.ShopTabState.Vip, null);
    }

    public void goToRate()
    {
        setRatePushTip(false);
        LocalDB.updatePlayerRated(true);
        RiseSdk.Instance.Rate();
    }

    public void notGoRate()
    {
        setRatePushTip(false);
        LocalDB.updatePlayerRated(true);
        // setRatePushTip has just turned the mask off, so it is switched back on for the
        // suggestion panel.
        if (maskBtn != null) {
            maskBtn.SetActive(true);
        }
        suggestion.gameObject.SetActive(true);
    }

    public bool onBack()
    {
        // The state is read before everything is hidden. The result is true when a modal panel was
        // open, meaning the back press was used here. The normal tip is not counted.
        bool res = getCarTip.gameObject.activeSelf || payPushTip.gameObject.activeSelf || ratePushTip.gameObject.activeSelf || suggestion.gameObject.activeSelf;
        setGetCarTip(false, -1);
        setPayPushTip(false, null);
        setRatePushTip(false);
        submitSuggestion();

        return res;
    }

    public void submitSuggestion()
    {
        if (maskBtn != null)
        {
            maskBtn.SetActive(false);
        }
        suggestion.gameObject.SetActive(false);
    }
}
