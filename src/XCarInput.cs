using UnityEngine;
using System;

/// <summary>
/// One input of a car: a value up to maxValue (negative for left), whether it is held, and the
/// press events its listeners take.
/// </summary>
public class XCarInput : MonoBehaviour
{
    public float inputValue;
    public bool pressed;
    public float maxValue = 1;
    public event Action onPressDown;
    public event Action onPressUp;

    public void FirePressDown()
    {
        if (onPressDown != null)
        {
            onPressDown();
        }
    }

    public void FirePressUp()
    {
        if (onPressUp != null)
        {
            onPressUp();
        }
    }
}
