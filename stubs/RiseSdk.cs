// Stand-in for RiseSdk, the ad, rating and exit SDK: a service, not rebuilt. Each call prints what
// it was asked; the request for the player's extra data is answered on a later frame, as its server
// would.
using System;
using UnityEngine;

public class RiseSdk
{
    public static readonly RiseSdk Instance = new RiseSdk();
    const float answerDelay = 1;

    public void Rate() { Debug.Log("RiseSdk: Rate"); }
    public void ShowBanner(int position) { Debug.Log("RiseSdk: ShowBanner " + position); }
    public void CloseBanner() { Debug.Log("RiseSdk: CloseBanner"); }
    public void OnExit() { Debug.Log("RiseSdk: OnExit"); }

    public void RequestExtraData(Action onReceived)
    {
        Debug.Log("RiseSdk: RequestExtraData");
        Host.after(answerDelay, onReceived);
    }
}
