using System;

/// <summary>
/// The shop screen; it opens on ShowShopDlg at the tab in the message body.
/// </summary>
public class ShopDlg : UIScreen
{
    public enum ShopTabState
    {
        Gold,
        Vip
    }

    public ShopTabState curTab;

    public override void handleMsg(MsgFacade.MsgType msgId, object body, Action action)
    {
        if (msgId == showMsg && body is ShopTabState)
        {
            curTab = (ShopTabState)body;
        }
        base.handleMsg(msgId, body, action);
    }
}
