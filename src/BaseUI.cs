using UnityEngine;
using System;

/// <summary>
/// A screen that shows and hides itself. A screen that is also a mediator stops taking messages
/// when it is destroyed.
/// </summary>
public class BaseUI : MonoBehaviour
{
    protected bool isDelay;

    public virtual void show(Action showCompleteEvent = null)
    {
        gameObject.SetActive(true);
        if (showCompleteEvent != null)
        {
            showCompleteEvent();
        }
    }

    public virtual void hide(Action hideCompleteEvent = null)
    {
        gameObject.SetActive(false);
        HideAnimationEnd();
        if (hideCompleteEvent != null)
        {
            hideCompleteEvent();
        }
    }

    public virtual void HideAnimationEnd()
    {
    }

    void OnDestroy()
    {
        MsgMediator mediator = this as MsgMediator;
        if (mediator != null)
        {
            mediator.removeMsgListener();
        }
    }
}
