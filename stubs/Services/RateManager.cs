// Stand-in for the store review prompt service (RateManager), written for this project: the
// player declines unless PlayerRates says otherwise.
using System;
using UnityEngine;

public static class RateManager
{
    public static bool PlayerRates;

    public static void ShowPrompt(Action onRate, Action onDecline)
    {
        Engine.Log("rate prompt: shown");
        (PlayerRates ? onRate : onDecline)?.Invoke();
    }
}
