// Stand-in for the Heyzap ad SDK (namespace Heyzap; FyberPlugin is only named), an ad network that
// cannot be reached here. Fetch makes one ad ready; Show uses it up, writes to the log and reports to
// the listener what a viewer would do.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FyberPlugin { }

namespace Heyzap
{
    public delegate void AdDisplayListener(string state, string tag);

    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        internal static HashSet<Type> ready = new HashSet<Type>();
        internal static Dictionary<Type, AdDisplayListener> listeners = new Dictionary<Type, AdDisplayListener>();

        public static void Start(string publisherId, int flags) { Debug.Log("Heyzap: started for " + publisherId); }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position;
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions options) { Debug.Log("Heyzap: banner shows at the " + options.Position); }
        public static void Hide() { Debug.Log("Heyzap: banner hidden"); }
    }

    public class HZAd<T>
    {
        public static void Fetch()
        {
            HeyzapAds.ready.Add(typeof(T));
            Debug.Log("Heyzap: " + typeof(T).Name + " fetched");
        }

        public static bool IsAvailable() { return HeyzapAds.ready.Contains(typeof(T)); }

        public static void SetDisplayListener(AdDisplayListener listener) { HeyzapAds.listeners[typeof(T)] = listener; }

        public static void Show()
        {
            if (!HeyzapAds.ready.Remove(typeof(T))) return;
            Debug.Log("Heyzap: " + typeof(T).Name + " shows");
            Report("show");
            if (typeof(T) == typeof(HZIncentivizedAd))
            {
                Report(HZIncentivizedAd.closedEarly ? "incentivized_result_incomplete" : "incentivized_result_complete");
                HZIncentivizedAd.closedEarly = false;
            }
            else
            {
                Report("audio_starting");
                Report("audio_finished");
            }
            Report("hide");
        }

        static void Report(string state)
        {
            AdDisplayListener listener;
            if (HeyzapAds.listeners.TryGetValue(typeof(T), out listener)) listener(state, "");
        }
    }

    public class HZInterstitialAd : HZAd<HZInterstitialAd> { }

    public class HZVideoAd : HZAd<HZVideoAd> { }

    public class HZIncentivizedAd : HZAd<HZIncentivizedAd>
    {
        internal static bool closedEarly;

        // For tests only: the viewer closes the next rewarded video before its end.
        public static void CloseNextEarly() { closedEarly = true; }
    }
}
