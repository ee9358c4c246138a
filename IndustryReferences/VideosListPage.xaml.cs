/*
 * Shows a paged list of videos read from the local database and fetches more pages through
 * MyDownloader on scroll or pull-to-refresh. ReloadListView always builds a new list off the main
 * thread and assigns it to VideoList, which the XAML binds because the page is its own binding
 * context. If Globals reports a video load in progress at construction, the page waits for the
 * static VideosLoaded event. SetupPage runs after each load and reload to choose between spinner,
 * placeholder and list, and to set the title count and the footer.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IndustryReferences.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace IndustryReferences
{
    public partial class VideosListPage : ContentPage
    {
        ObservableCollection<Video> _videoList;
        /// <summary>
        /// Because ReloadListView always assigns a new collection, the equality check never skips
        /// its updates.
        /// </summary>
        public ObservableCollection<Video> VideoList { get { return _videoList; } set { if (object.Equals(_videoList, value)) return; _videoList = value; OnPropertyChanged("VideoList"); } }

        /// <summary>
        /// Blocks a second page load from starting while one is still pending; LoadVideosAsync
        /// clears it after its await.
        /// </summary>
        bool IsLoadingPage;

        public VideosListPage()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            BindingContext = this;

            SizeChanged += VideosPage_SizeChanged;
            // Removing the handler first keeps it from being attached twice, and it is added only
            // while a load is running.
            Globals.VideosLoaded -= Globals_VideosLoaded;
            if (Globals.isLoadingVideos) Globals.VideosLoaded += Globals_VideosLoaded;
            activityIndicator.IsVisible = true;
            activityIndicator.IsRunning = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<ITracker>().TrackPage(AppResources.track_videolist);
            if (Device.RuntimePlatform == Device.Android) MainPage.SetItem.Invoke(Globals.IndexFromType(GetType()), null);
        }

        void VideosPage_SizeChanged(object sender, EventArgs e)
        {
            double height = 0;
            // Width 400 in portrait gives rows of 300; width 800 in landscape gives rows of 200.
            if (Globals.IsPortraitView(this)) height = Width * 3 / 4;
            else height = Width / 4;
            listView.RowHeight = Convert.ToInt32(height);
            // Passing false reuses the current list once it exists, so a resize rereads the
            // database only the first time.
            ReloadListView(false);
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at the end of this handler raises it again with null, which
            // returns here.
            if (e.SelectedItem == null) return;
            var selected = (Video)e.SelectedItem;

            // When offline, only the alert is shown; platforms other than iOS and Android do
            // nothing.
            if (!Globals.IsConnected) DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);
            else if (Device.RuntimePlatform == Device.iOS) Navigation.PushAsync(new VideoPageiOS(selected));
            else if (Device.RuntimePlatform == Device.Android) DependencyService.Get<IOpenVideo>().Open(selected);

            // Clearing the selection lets the same video be tapped again.
            listView.SelectedItem = null;
        }

        void Handle_Refreshing(object sender, EventArgs e)
        {
            LoadVideosAsync(true);
        }

        void Handle_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Loads the next page only when no page is loading, the last loaded item appears and
            // fewer items are held than the stored total.
            if (!IsLoadingPage && VideoList.Count < Settings.VideoTotalResults && e.Item.Equals(VideoList[VideoList.Count - 1])) { IsLoadingPage = true; LoadVideosAsync(false); }
        }

        void Globals_VideosLoaded(object sender, EventArgs e)
        {
            // The load is over, so the static event lets go of this page.
            Globals.VideosLoaded -= Globals_VideosLoaded;
            ReloadListView(true);
        }

        async void LoadVideosAsync(bool first)
        {
            var result = await MyDownloader.LoadVideos(first);
            // Both flags reset whatever the result, so a later scroll or pull can retry.
            IsLoadingPage = false;
            listView.IsRefreshing = false;

            if (result) ReloadListView(true);
            else
            {
                // On failure the current list stays, and SetupPage updates the indicators for it.
                SetupPage();
                Device.BeginInvokeOnMainThread(() => DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok));
            }
        }

        async void ReloadListView(bool reload)
        {
            ObservableCollection<Video> list = null;
            await Task.Run(() =>
            {
                // Passing true always rereads the database; false copies the current list and
                // reads the database only if none exists yet.
                if (reload) list = new ObservableCollection<Video>(App.Database.GetAllVideoItems());
                else
                {
                    if (VideoList == null) list = new ObservableCollection<Video>(App.Database.GetAllVideoItems());
                    else list = new ObservableCollection<Video>(VideoList);
                }
            });
            // The bound list is set back on the main thread.
            VideoList = list;
            SetupPage();
        }

        void SetupPage()
        {
            // With an empty list, the spinner shows while Globals.isLoadingVideos is set;
            // otherwise the placeholder label shows.
            if (VideoList.Count == 0)
            {
                if (Globals.isLoadingVideos)
                {
                    activityIndicator.IsVisible = true;
                    activityIndicator.IsRunning = true;
                    placeholderLabel.IsVisible = false;
                }
                else
                {
                    activityIndicator.IsVisible = false;
                    activityIndicator.IsRunning = false;
				placeholderLabel.IsVisible = true;
                }
            }
            else
            {
                activityIndicator.IsVisible = false;
                activityIndicator.IsRunning = false;
				placeholderLabel.IsVisible = false;
            }

            // A negative total shows the bare menu title; a total of 45 appends " (45)".
            if (Settings.VideoTotalResults < 0) Title = AppResources.menu_videos;
            else Title = $"{AppResources.menu_videos} ({Settings.VideoTotalResults})";

            // With 20 of 45 videos held, the footer is an empty string; once everything is loaded
            // it is null and removed.
            if (VideoList.Count < Settings.VideoTotalResults) listView.Footer = "";
            else listView.Footer = null;
        }
    }
}
