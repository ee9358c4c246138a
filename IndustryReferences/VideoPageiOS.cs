using IndustryReferences.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    /// <summary>
    /// Plays a video on iOS by showing its web address in a WebView.
    /// </summary>
    public class VideoPageiOS : ContentPage
    {
        public VideoPageiOS(Video video)
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Title = video.Title;
            Content = new WebView
            {
                Source = string.Format(AppResources.video_url, video.VideoID)
            };
        }
    }
}
