using UnityEngine;

/// <summary>
/// A bar of the car's stats panel.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
}
