// Stand-in for CC_RadialBlur, a camera image effect: a renderer, not rebuilt. It keeps the blur's
// settings that src/ reads and tweens; nothing is drawn.
using UnityEngine;

public class CC_RadialBlur : MonoBehaviour
{
    public float amount;
    public float maxAmount = 0.5f;
    public float time = 0.5f;

    public float amountNum
    {
        get { return amount; }
        set { amount = value; }
    }
}
