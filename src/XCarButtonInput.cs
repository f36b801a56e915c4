/*
 * UI button that drives an XCarInput on pointer down and up. In Update the value ramps toward
 * maxValue at deltaPerSecond while pressed and back to zero when released, clamped at both ends.
 * Without simulate, press and release also jump the value straight to maxValue or zero. The
 * press-down and press-up events are raised through FirePressDown and FirePressUp.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class XCarButtonInput : XCarInput, IPointerDownHandler, IPointerUpHandler
{
    public XCarInput mainInput;
    public float deltaPerSecond = 2;
    public bool simulate = true;

    /// <summary>
    /// When no separate input is assigned, the button drives itself.
    /// </summary>
    private void Start()
    {
        if (mainInput == null)
        {
            mainInput = this;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // During a forced guide, presses on non-interactable buttons are ignored. The guide hides
        // on any press, except the Drift guide, which hides only in Screen control mode with brake
        // and a steer input held.
        if (GuideItem.forceGuiding)
        {
            if (!transform.GetComponent<UnityEngine.UI.Button>().interactable)
            {
                return;
            }
            mainInput.pressed = true;
            if (GuideItem.curGuideType == GuideItem.GuideType.Drift)
            {
                if (LocalDB.controlMode == XGlobal.ControlMode.Screen && RaceScene.instance.playerCarEngine.inputBrake.pressed)
                {
                    if (RaceScene.instance.playerCarEngine.inputSteerL.pressed || RaceScene.instance.playerCarEngine.inputSteerR.pressed)
                    {
                        GameUI.instance.hideGuide();
                    }
                }
            }
            else
            {
                GameUI.instance.hideGuide();
            }
        }
        mainInput.pressed = true;
        if (!simulate)
        {
            mainInput.inputValue = mainInput.maxValue;
        }
        mainInput.FirePressDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        mainInput.pressed = false;
        if (!simulate)
        {
            mainInput.inputValue = 0;
        }
        mainInput.FirePressUp();
    }

    void Update()
    {
        if (mainInput.pressed)
        {
            mainInput.inputValue += deltaPerSecond * Time.deltaTime;
            // The clamp is checked against the sign of maxValue.
            if ((mainInput.maxValue > 0 && mainInput.inputValue > mainInput.maxValue) || (mainInput.maxValue < 0 && mainInput.inputValue < mainInput.maxValue))
            {
                mainInput.inputValue = mainInput.maxValue;
            }
        }
        else
        {
            mainInput.inputValue -= deltaPerSecond * Time.deltaTime;
            if ((mainInput.maxValue > 0 && mainInput.inputValue < 0) || (mainInput.maxValue < 0 && mainInput.inputValue > 0))
            {
                mainInput.inputValue = 0;
            }
        }
    }
}
