/*
 * Root master-detail page: the menu page is the master, tapped menu items open their target page
 * in the detail area, and the menu highlight is kept on the current item. On Android one
 * NavigationPage is kept and pages are pushed onto it, and pages report their menu index back
 * through the static SetItem event. On other platforms each selection replaces Detail with a fresh
 * NavigationPage. At construction the page starts downloading news and then videos, signalling
 * waiting pages through Globals events, and it refreshes the menu badge whenever
 * Globals.UpdateBadge fires.
 */
using System;
using Xamarin.Forms;
using IndustryReferences.Resources;

namespace IndustryReferences
{
    public partial class MainPage : MasterDetailPage
    {
        public MyNavigationPage MyNavigationPage { get; set; }
        /// <summary>
        /// Item whose page is currently shown; it is used to restore the menu highlight and to
        /// ignore taps on the open item.
        /// </summary>
        private NavigationItem LastItem { get; set; }

        /// <summary>
        /// Static so pages can raise it without a reference to this instance; the sender is the
        /// boxed menu index, and only Android subscribes.
        /// </summary>
        public static EventHandler SetItem;

        public MainPage()
        {
            InitializeComponent();
            // Not awaited: the download keeps running while the constructor continues, and its
            // results arrive later through Globals events.
            LoadDataAsync();

            MyNavigationPage = new MyNavigationPage();
            MyNavigationPage.ListView.ItemTapped += ListView_ItemTapped;
            Master = MyNavigationPage;

            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android, Detail is created once and left empty; SelectItem pushes pages onto
                // it instead of replacing it.
                Detail = new NavigationPage()
                {
                    BarTextColor = Color.White,
                    BarBackgroundColor = Globals.color_bar
                };
                SetItem += MainPage_SetItem;
            }

            SelectItem(MyNavigationPage.NavigationItems[0]);

            Globals.UpdateBadge += Globals_UpdateBadge;
            Master.Appearing += Master_Appearing;
            Master.Disappearing += Master_Disappearing;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!Settings.TrackingNoteShown)
            {
                ShowTrackingNote();
            }
        }

        private async void ShowTrackingNote()
        {
            // Yes keeps tracking on and no opts out; the note is marked shown only after an answer
            // arrives.
            bool value = await DisplayAlert(AppResources.note, AppResources.tracking_note, AppResources.yes, AppResources.no);
            Settings.TrackingDisabled = !value;
            DependencyService.Get<ITracker>().OptOut(!value);
            Settings.TrackingNoteShown = true;
        }

        void Master_Appearing(object sender, EventArgs e)
        {
            // Clearing first means LastItem is assigned afresh even when it is already the
            // selected item.
            MyNavigationPage.ListView.SelectedItem = null;
            MyNavigationPage.ListView.SelectedItem = LastItem;
        }

        void Master_Disappearing(object sender, EventArgs e)
        {
            LastItem = MyNavigationPage.ListView.SelectedItem as NavigationItem;
        }

        /// <summary>
        /// Loads news in the app language, then also English when Globals.IsSmallLanguage is set,
        /// then videos. Each loading flag is cleared and its Loaded event raised as its stage
        /// finishes; the first failure, or no connection, goes to ShowError, and the later stages
        /// are skipped.
        /// </summary>
        private async void LoadDataAsync()
        {
            if (Globals.IsConnected)
            {
                Globals.isLoadingNews = true;
                Globals.isLoadingVideos = true;

                bool success = await MyDownloader.LoadNews(AppResources.language, true);

                if (!success)
                {
                    ShowError();
                    return;
                }

                if (Globals.IsSmallLanguage)
                {
                    success = await MyDownloader.LoadNews(AppResources.language_en, true);

                    if (!success)
                    {
                        ShowError();
                        return;
                    }
                }

                Globals.isLoadingNews = false;

                if (Globals.NewsLoaded != null)
                {
                    Globals.NewsLoaded(null, null);
                }

                success = await MyDownloader.LoadVideos(true);

                if (!success)
                {
                    ShowError();
                    return;
                }

                Globals.isLoadingVideos = false;

                if (Globals.VideosLoaded != null)
                {
                    Globals.VideosLoaded(null, null);
                }
            }
            else
            {
                ShowError();
            }
        }

        /// <summary>
        /// Clears both loading flags and raises both Loaded events, even for a stage that had
        /// already finished, then queues the connection alert on the main thread.
        /// </summary>
        private void ShowError()
        {
            Globals.isLoadingNews = false;
            Globals.isLoadingVideos = false;

            // The pages waiting for the loads stop their spinners.
            Globals.NewsLoaded?.Invoke(null, null);
            Globals.VideosLoaded?.Invoke(null, null);

            Device.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);
            });
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!(e.Item is NavigationItem item))
            {
                return;
            }

            // Tapping the item already shown only closes the menu and does not rebuild the page.
            if (item.Equals(LastItem))
            {
                IsPresented = false;
                return;
            }

            SelectItem(item);
        }

        /// <summary>
        /// Opens the item's page by creating its TargetType through reflection. StartPage receives
        /// this MainPage, SearchPage receives both item parameters and NewsPage receives the first
        /// one. Those parameters are then reset, so they apply to one opening only and later taps
        /// open the plain page. The selection is cleared during the switch and set to item at the
        /// end, once the menu is closed.
        /// </summary>
        public void SelectItem(NavigationItem item)
        {
            LastItem = item;
            MyNavigationPage.ListView.SelectedItem = null;

            // Android pushes onto the single existing stack, so Back returns to earlier pages;
            // other platforms replace Detail with a new stack.
            if (Device.RuntimePlatform == Device.Android)
            {
                if (item.TargetType.Equals(typeof(StartPage)))
                {
                    Detail.Navigation.PushAsync((Page)Activator.CreateInstance(item.TargetType, new object[] { this }));
                }
                else if (item.TargetType.Equals(typeof(SearchPage)))
                {
                    Detail.Navigation.PushAsync((Page)Activator.CreateInstance(item.TargetType, item.Parameter1, item.Parameter2));
                    item.Parameter1 = SearchAction.None;
                    item.Parameter2 = null;
                }
                else if (item.TargetType.Equals(typeof(NewsPage)))
                {
                    Detail.Navigation.PushAsync((Page)Activator.CreateInstance(item.TargetType, item.Parameter1));
                    item.Parameter1 = null;
                }
                else
                {
                    Detail.Navigation.PushAsync((Page)Activator.CreateInstance(item.TargetType));
                }
            }
            else
            {
                if (item.TargetType.Equals(typeof(StartPage)))
                {
                    Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType, new object[] { this }))
                    {
                        BarTextColor = Color.White,
                        BarBackgroundColor = Globals.color_bar
                    };
                }
                else if (item.TargetType.Equals(typeof(SearchPage)))
                {
                    Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType, item.Parameter1, item.Parameter2))
                    {
                        BarTextColor = Color.White,
                        BarBackgroundColor = Globals.color_bar
                    };
                    item.Parameter1 = SearchAction.None;
                    item.Parameter2 = null;
                }
                else if (item.TargetType.Equals(typeof(NewsPage)))
                {
                    Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType, item.Parameter1))
                    {
                        BarTextColor = Color.White,
                        BarBackgroundColor = Globals.color_bar
                    };
                    item.Parameter1 = null;
                }
                else
                {
                    Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType))
                    {
                        BarTextColor = Color.White,
                        BarBackgroundColor = Globals.color_bar
                    };
                }
            }

            IsPresented = false;
            MyNavigationPage.ListView.SelectedItem = item;
        }

        private void MainPage_SetItem(object sender, EventArgs e)
        {
            // The sender carries the menu index as a boxed int; -1 is ignored and leaves the
            // selection unchanged.
            int index = (int)sender;

            if (index == -1)
            {
                return;
            }

            NavigationItem item = MyNavigationPage.NavigationItems[index];

            // Setting null first makes the assignment of item a fresh one; LastItem is updated so
            // a later tap on this item only closes the menu.
            MyNavigationPage.ListView.SelectedItem = null;
            MyNavigationPage.ListView.SelectedItem = item;
            LastItem = item;
        }

        private void Globals_UpdateBadge(object sender, EventArgs e)
        {
            // The count comes from the database. On iOS it is also shown on the app icon, and menu
            // item 1 shows it as text, with no badge when the count is zero.
            int badge = App.Database.GetBadgeCount();

            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<INotification>().UpdateBadge(badge);
            }

            if (badge == 0)
            {
                MyNavigationPage.NavigationItems[1].Badge = null;
            }
            else
            {
                MyNavigationPage.NavigationItems[1].Badge = badge.ToString();
            }
        }
    }
}
