using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Runs an action later. delayDo runs it on a persistent object of its own, so it still runs when
/// the caller is disabled or its scene is unloaded.
/// </summary>
public class DelayInvoke : MonoBehaviour
{
    static DelayInvoke instance;

    public static Coroutine delayDo(Action action, float seconds)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("DelayInvoke");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<DelayInvoke>();
        }
        return instance.StartCoroutine(start(action, seconds));
    }

    public static IEnumerator start(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
