/*
 * Drives the main menu screen and reacts to messages. Until the extra data has arrived, isDelay is
 * set, a WaitMask sibling is shown and the start button is ignored. The GetExtraDataSuccess
 * message checks this state again.
 */
using UnityEngine;
using System;

public class UIMainMenu : BaseUI, MsgMediator
{
    void Awake()
    {
        // This registration pairs with removeMsgListener, which removes the mediator.
        MsgFacade.registorMediator(this);
    }

    public override void show(Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        RiseSdk.Instance.CloseBanner();
        isDelay = !LocalDB.extraDataGetted;
        transform.parent.Find("WaitMask").gameObject.SetActive(!LocalDB.extraDataGetted);
    }

    public override void hide(Action hideCompleteEvent = null)
    {
        base.hide(hideCompleteEvent);
    }

    public override void HideAnimationEnd()
    {
        base.HideAnimationEnd();
    }

    #region Mediator
    public void handleMsg(MsgFacade.MsgType msgId, object body, Action action)
    {
        if (msgId == MsgFacade.MsgType.OnBack)
        {
            // A back press saves local data before calling the SDK exit.
            LocalDB.save();
            RiseSdk.Instance.OnExit();
        }
        else if (msgId == MsgFacade.MsgType.GetExtraDataSuccess)
        {
            isDelay = !LocalDB.extraDataGetted;
            transform.parent.Find("WaitMask").gameObject.SetActive(!LocalDB.extraDataGetted);
        }
    }

    public void removeMsgListener()
    {
        MsgFacade.removeMediator(this);
    }
    #endregion

    public void onStart()
    {
        if (isDelay)
        {
            return;
        }

        hide(null);
        // Players who still have the forced guide pending go to the guide scene, and everyone else
        // goes to the garage.
        if (LocalDB.hasForceGuide)
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.ShowGuideScene, null, null);
        }
        else
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage, null, null);
        }
    }

    public void onSetting()
    {
        MsgFacade.sendMsg(MsgFacade.MsgType.ShowSettingDlg, null, null);
    }
}
