/*
 * Holds references to four progress bars for other scripts to set.
 */
using UnityEngine;

public class UICarArgumentPanel : MonoBehaviour {
	public UIProgressBar topSpd;
    public UIProgressBar acc;
    public UIProgressBar nosSpd;
    public UIProgressBar handle;
}
