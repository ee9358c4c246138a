using Android.Content;
using IndustryReferences.Resources;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using AndroidUri = Android.Net.Uri;

[assembly: Dependency(typeof(IndustryReferences.Droid.OpenVideo))]

namespace IndustryReferences.Droid
{
    /// <summary>
    /// Opens the video's web address in the app that shows it.
    /// </summary>
    public class OpenVideo : IOpenVideo
    {
        public void Open(Video video)
        {
            var intent = new Intent(Intent.ActionView, AndroidUri.Parse(string.Format(AppResources.video_url, video.VideoID)));
            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }
    }
}
