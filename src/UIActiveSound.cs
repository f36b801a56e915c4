/*
 * Plays one randomly chosen sound from the list each time the object is enabled, either at once or
 * after delayTime seconds.
 */
using UnityEngine;
using System;

public class UIActiveSound : MonoBehaviour
{
    public string[] activeSoundNames;
    public float delayTime = -1;

    int randSoundIdx = -1;

    void OnEnable()
    {
        // An empty list plays nothing. A delayTime of zero or below, including the default -1,
        // plays at once.
        if (activeSoundNames.Length > 0)
        {
            if (delayTime > 0)
            {
                DelayInvoke.delayDo(() => {
                    // If the component or its object was disabled or destroyed during the delay,
                    // the sound is skipped.
                    if (this != null && enabled && gameObject.activeInHierarchy) {
                        // Random.Range with int bounds excludes the maximum, so the index always
                        // stays inside the array.
                        randSoundIdx = UnityEngine.Random.Range(0, activeSoundNames.Length);
                        AudioPlayer.instance.playSound(activeSoundNames[randSoundIdx]);
                    } 
                }, delayTime);
            }
            else
            {
                randSoundIdx = UnityEngine.Random.Range(0, activeSoundNames.Length);
                AudioPlayer.instance.playSound(activeSoundNames[randSoundIdx]);
            }
        }
    }


    void OnDisable()
    {
        if (randSoundIdx >= 0)
        {
        }
        randSoundIdx = -1;
    }
}
