// Stand-in for the EasyMobile package (store and native dialogs), written for this project: a
// store where nothing was bought, and alerts written to the log.
using System;
using UnityEngine;

namespace EasyMobile
{
    public static class InAppPurchasing
    {
        public static event Action RestoreCompleted;
        public static event Action RestoreFailed;

        public static void RestorePurchases()
        {
            Engine.Log("store: restore purchases");
            RestoreCompleted?.Invoke();
        }
    }

    public static class NativeUI
    {
        public static void Alert(string title, string message)
        {
            Engine.Log("alert: " + title + ": " + message);
        }
    }
}
