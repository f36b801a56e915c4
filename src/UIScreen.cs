using UnityEngine;
using System;

/// <summary>
/// A screen that opens on one message. It registers in Awake and then hides itself, so it starts
/// active in the scene.
/// </summary>
public class UIScreen : BaseUI, MsgMediator
{
    public MsgFacade.MsgType showMsg;

    void Awake()
    {
        MsgFacade.registorMediator(this);
        gameObject.SetActive(false);
    }

    public virtual void handleMsg(MsgFacade.MsgType msgId, object body, Action action)
    {
        if (msgId == showMsg)
        {
            show(action);
        }
    }

    public void removeMsgListener()
    {
        MsgFacade.removeMediator(this);
    }
}
