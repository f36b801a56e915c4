using System;
using System.Collections.Generic;

/// <summary>
/// A screen or object that takes messages once registered with MsgFacade.
/// </summary>
public interface MsgMediator
{
    void handleMsg(MsgFacade.MsgType msgId, object body, Action action);
    void removeMsgListener();
}

/// <summary>
/// Sends each message to every registered mediator.
/// </summary>
public static class MsgFacade
{
    public enum MsgType
    {
        OnBack,
        GetExtraDataSuccess,
        ShowShopDlg,
        ShowGuideScene,
        ShowGarage,
        ShowSettingDlg
    }

    static readonly List<MsgMediator> mediators = new List<MsgMediator>();

    public static void registorMediator(MsgMediator mediator)
    {
        if (!mediators.Contains(mediator))
        {
            mediators.Add(mediator);
        }
    }

    public static void removeMediator(MsgMediator mediator)
    {
        mediators.Remove(mediator);
    }

    public static void sendMsg(MsgType type, object body, Action action)
    {
        foreach (MsgMediator mediator in mediators.ToArray())
        {
            mediator.handleMsg(type, body, action);
        }
    }
}
