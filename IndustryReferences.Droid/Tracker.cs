using Com.Adobe.Mobile;
using Xamarin.Forms;

[assembly: Dependency(typeof(IndustryReferences.Droid.Tracker))]

namespace IndustryReferences.Droid
{
    /// <summary>
    /// Sends page views to the analytics SDK while the user allows tracking.
    /// </summary>
    public class Tracker : ITracker
    {
        public void TrackPage(string name)
        {
            if (!Settings.TrackingDisabled)
            {
                Analytics.TrackState(name, null);
            }
        }

        public void OptOut(bool value)
        {
            Config.PrivacyStatus = value ? MobilePrivacyStatus.MobilePrivacyStatusOptOut : MobilePrivacyStatus.MobilePrivacyStatusOptIn;
        }
    }
}
