// Stand-ins for the Android head's plug-ins that NuGet does not serve here, called members only:
// Plugin.CurrentActivity (the activity that is running), FFImageLoading's CachedImageRenderer (its
// Init; images are not drawn on the text screen) and the analytics SDK Com.Adobe.Mobile (each page
// tracked is shown on the phone's screen while the privacy status lets it through).
using System;
using System.Collections.Generic;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation
    {
        public Android.App.Activity Activity { get; set; }

        public void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            Activity = activity;
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace Com.Adobe.Mobile
{
    public enum MobilePrivacyStatus
    {
        MobilePrivacyStatusOptIn,
        MobilePrivacyStatusOptOut,
        MobilePrivacyStatusUnknown
    }

    public static class Config
    {
        public static MobilePrivacyStatus PrivacyStatus { get; set; } = MobilePrivacyStatus.MobilePrivacyStatusUnknown;

        public static void SetContext(Android.Content.Context context)
        {
        }

        public static void CollectLifecycleData()
        {
        }

        public static void PauseCollectingLifecycleData()
        {
        }
    }

    public static class Analytics
    {
        /// <summary>Hits are dropped while the user has opted out, as the SDK does.</summary>
        public static void TrackState(string state, IDictionary<string, object> contextData)
        {
            if (Config.PrivacyStatus != MobilePrivacyStatus.MobilePrivacyStatusOptOut)
            {
                Console.WriteLine("[analytics] page tracked: " + state);
            }
        }
    }
}
