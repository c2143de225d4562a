// Stand-in for the Heyzap ads SDK: no ad network. An ad is available after HeyzapAds.Start and a Fetch;
// showing the rewarded ad counts as watched to the end and uses it up until the next Fetch.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        internal static bool started;
        internal static bool debugLogs;

        public static void Start(string publisher_id, int options)
        {
            started = true;
        }

        public static void ShowMediationTestSuite()
        {
            Log("mediation test suite (no networks)");
        }

        public static void SetGdprConsent(bool isGdprConsentGiven)
        {
        }

        public static void ShowDebugLogs()
        {
            debugLogs = true;
        }

        internal static void Log(string message)
        {
            if (debugLogs) Debug.Log("Heyzap: " + message);
        }
    }

    public static class HZInterstitialAd
    {
        public static void Show()
        {
            if (HeyzapAds.started) HeyzapAds.Log("interstitial shown");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;
        static bool fetched;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            fetched = HeyzapAds.started;
        }

        public static bool IsAvailable()
        {
            return fetched;
        }

        public static void Show()
        {
            if (!fetched) return;
            fetched = false;
            HeyzapAds.Log("rewarded ad shown and watched");
            if (listener == null) return;
            listener("show", "default");
            listener("incentivized_result_complete", "default");
            listener("hide", "default");
        }
    }
}
