// Stand-in for the game's ad service (AdsManager), written for this project: no network, an ad
// "plays" at once and the callback gets its result in the same call.
using System;
using UnityEngine;

public static class AdsManager
{
    public enum ShowAdResult { Successful, Failure, Skipped }

    // False: no ad is loaded, every show fails.
    public static bool IsAdReady = true;

    public static void ShowBanner() { Engine.Log("ads: banner shown"); }
    public static void HideBannder() { Engine.Log("ads: banner hidden"); }

    public static void ShowInterstitial(Action<ShowAdResult> callback) { Show("interstitial", callback); }
    public static void ShowRewarded(Action<ShowAdResult> callback) { Show("rewarded", callback); }

    static void Show(string kind, Action<ShowAdResult> callback)
    {
        Engine.Log(IsAdReady ? "ads: " + kind + " played" : "ads: no " + kind + " loaded");
        callback?.Invoke(IsAdReady ? ShowAdResult.Successful : ShowAdResult.Failure);
    }
}
