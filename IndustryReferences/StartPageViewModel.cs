/*
 * Holds what the start page's news and video tiles need: two news references, two videos, a
 * visibility flag for each, and a loading-spinner flag and a placeholder flag for each section.
 * Each setter stores its value and raises PropertyChanged with the property's name, so every bound
 * view refreshes. Nothing in this class sets the values; whoever fills the tiles does. The setters
 * don't compare old and new values, so assigning the same value again still notifies.
 */
using System.ComponentModel;

namespace IndustryReferences
{
    /// <summary>
    /// What StartPage shows in its two news tiles and two video tiles; both orientation views bind
    /// to one instance.
    /// </summary>
    public class StartPageViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        Reference _news1, _news2;
        Video _video1, _video2;
        bool _hasNews1, _hasNews2, _hasVideo1, _hasVideo2;
        bool _newsIndicator, _newsPlaceholder, _videosIndicator, _videosPlaceholder;

        public Reference News1 { get { return _news1; } set { _news1 = value; OnPropertyChanged(nameof(News1)); } }
        public Reference News2 { get { return _news2; } set { _news2 = value; OnPropertyChanged(nameof(News2)); } }
        public Video Video1 { get { return _video1; } set { _video1 = value; OnPropertyChanged(nameof(Video1)); } }
        public Video Video2 { get { return _video2; } set { _video2 = value; OnPropertyChanged(nameof(Video2)); } }
        /// <summary>
        /// The Has flags are separate from the objects they describe. A tile's visibility changes
        /// only when its flag is set, not when News1 or Video1 becomes null.
        /// </summary>
        public bool HasNews1 { get { return _hasNews1; } set { _hasNews1 = value; OnPropertyChanged(nameof(HasNews1)); } }
        public bool HasNews2 { get { return _hasNews2; } set { _hasNews2 = value; OnPropertyChanged(nameof(HasNews2)); } }
        public bool HasVideo1 { get { return _hasVideo1; } set { _hasVideo1 = value; OnPropertyChanged(nameof(HasVideo1)); } }
        public bool HasVideo2 { get { return _hasVideo2; } set { _hasVideo2 = value; OnPropertyChanged(nameof(HasVideo2)); } }
        public bool NewsIndicator { get { return _newsIndicator; } set { _newsIndicator = value; OnPropertyChanged(nameof(NewsIndicator)); } }
        public bool NewsPlaceholder { get { return _newsPlaceholder; } set { _newsPlaceholder = value; OnPropertyChanged(nameof(NewsPlaceholder)); } }
        public bool VideosIndicator { get { return _videosIndicator; } set { _videosIndicator = value; OnPropertyChanged(nameof(VideosIndicator)); } }
        public bool VideosPlaceholder { get { return _videosPlaceholder; } set { _videosPlaceholder = value; OnPropertyChanged(nameof(VideosPlaceholder)); } }

        void OnPropertyChanged(string name)
        {
            // The null-conditional call skips raising the event when no view has subscribed. The
            // handler is read once, so a view unsubscribing in between can't turn it null between
            // the check and the call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
