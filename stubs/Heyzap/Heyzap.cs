// Stand-in for the Heyzap ads SDK (namespace Heyzap), headless: no ad network; an ad is always ready and "shown" at once,
// and the display listener hears what a viewer who watches it to the end causes ("show", "incentivized_result_complete", "hide").
namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        private static bool started;

        public static void Start(string publisherId, int options) { started = true; }

        public static void ShowMediationTestSuite() { }

        // Networks are ready once the SDK has started.
        public static bool IsNetworkInitialized(string network) { return started; }

        // True when an ad on screen took the back press; ads here close as soon as they open.
        public static bool OnBackPressed() { return false; }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        private static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener l) { listener = l; }

        public static void Fetch()
        {
            if (listener != null) listener("available", "default");
        }

        // The stand-in network always has a video ready.
        public static bool IsAvailable() { return true; }

        // A rewarded video: shown, watched to the end (the reward), closed.
        public static void Show()
        {
            if (listener == null) return;
            listener("show", "default");
            listener("incentivized_result_complete", "default");
            listener("hide", "default");
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        private static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener l) { listener = l; }

        public static void ChartboostFetchForLocation(string location)
        {
            if (listener != null) listener("available", location);
        }

        public static void ChartboostShowForLocation(string location) { Display(location); }

        public static void Show() { Display("default"); }

        private static void Display(string tag)
        {
            if (listener == null) return;
            listener("show", tag);
            listener("hide", tag);
        }
    }
}
