// Stand-in for iTween, the tween library (no registry serves it): only FloatUpdate, which src/ calls.
using UnityEngine;

public class iTween
{
    /// <summary>Eases current toward target by speed times the frame time.</summary>
    public static float FloatUpdate(float currentValue, float targetValue, float speed)
    {
        return currentValue + (targetValue - currentValue) * speed * Time.deltaTime;
    }
}
