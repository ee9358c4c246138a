/*
 * Shows the news items stored in the local database in a list bound to NewsList. It can also open
 * one article given by id: either straight from the database, or after downloading both language
 * feeds when the article is not yet stored. ReloadListView is the shared step for every change. It
 * reads or copies the items off the UI thread, assigns NewsList, then updates the placeholder and
 * loading indicator, the "mark all read" toolbar button and the badge callback. On iOS an article
 * opens right away. On Android it is held in OpenItemAndroid and opened in OnAppearing.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IndustryReferences.Resources;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    public partial class NewsPage : MyNewsForceTouchView
    {
        /// <summary>
        /// Stays null until the first ReloadListView call assigns it; SetupPage and SetReadButton
        /// rely on that call having run.
        /// </summary>
        ObservableCollection<Reference> _newsList;
        public ObservableCollection<Reference> NewsList
        {
            get { return _newsList; }
            set
            {
                // Assigning the same instance raises no change event. ReloadListView always builds
                // a new collection, so its assignments always raise one.
                if (object.Equals(_newsList, value))
                    return;

                _newsList = value;
                OnPropertyChanged("NewsList");
            }
        }

        /// <summary>
        /// Holds the article to open on Android until the page appears; ShouldOpenRefAndroid marks
        /// that one is waiting.
        /// </summary>
        Reference OpenItemAndroid { get; set; }
        bool ShouldOpenRefAndroid;

        /// <summary>
        /// With a null articleId the page just shows the list. The first fill then comes from the
        /// SizeChanged handler.
        /// </summary>
        public NewsPage(string articleId = null)
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            BindingContext = this;

            SizeChanged += NewsPage_SizeChanged;

            // Removing the handler first keeps it from being attached twice to the static event.
            // It is attached only while a news load is running, and Globals_NewsLoaded detaches it
            // again.
            Globals.NewsLoaded -= Globals_NewsLoaded;
            if (Globals.isLoadingNews)
                Globals.NewsLoaded += Globals_NewsLoaded;

            // The indicator stays on until SetupPage decides, from the item count and load state,
            // whether to hide it.
            activityIndicator.IsVisible = true;
            activityIndicator.IsRunning = true;

            if (articleId != null)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // This iOS HUD is hidden either in OpenReference or on the failure path of
                    // LoadLatestNews.
                    DependencyService.Get<IProgressHud>().ShowHud(AppResources.loading);
                }

                // If the article is already stored it opens now (iOS) or on appearing (Android).
                // Otherwise both feeds are downloaded first.
                var newsItem = App.Database.GetNewsItem(articleId);
                if (newsItem != null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        OpenReference(newsItem);
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        ShouldOpenRefAndroid = true;
                        OpenItemAndroid = newsItem;
                    }
                }
                else
                {
                    LoadLatestNews(articleId);
                }
            }
        }

        /// <summary>
        /// Loads the primary-language feed and then the English feed, one after the other, ignoring
        /// whether each succeeded. It then looks up the article again. If found, the list is
        /// reloaded and the article opened as in the constructor; if not, a connection alert is
        /// shown.
        /// </summary>
        async void LoadLatestNews(string articleId)
        {
            await MyDownloader.LoadNews(AppResources.language, false);
            await MyDownloader.LoadNews(AppResources.language_en, false);

            var newsItem = App.Database.GetNewsItem(articleId);
            if (newsItem != null)
            {
                ReloadListView(true);
                if (Device.RuntimePlatform == Device.iOS)
                {
                    OpenReference(newsItem);
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    ShouldOpenRefAndroid = true;
                    OpenItemAndroid = newsItem;
                }
            }
            else
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    DependencyService.Get<IProgressHud>().HideHud();
                }

                // The alert is dispatched to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);
                });
            }
        }

        /// <summary>
        /// Decides how to open an article based on connectivity. iOS runs an actual reachability
        /// request with a 1000 ms timeout; Android only checks the network state. When connected,
        /// the full ReferencePage opens; otherwise ReferenceShortPage opens.
        /// </summary>
        async void OpenReference(Reference item)
        {
            var connected = false;
            if (Device.RuntimePlatform == Device.iOS)
            {
                connected = await CrossConnectivity.Current.IsReachable("http://google.com", 1000);
                DependencyService.Get<IProgressHud>().HideHud();
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                connected = CrossConnectivity.Current.IsConnected;
            }

            // An article is marked read only once. The flag is saved to the database and the list
            // reloaded so the row and badge update.
            if (!item.IsRead)
            {
                item.IsRead = true;
                App.Database.UpdateReferenceItem(item);
                ReloadListView(true);
            }

            if (connected)
            {
                await Navigation.PushAsync(new ReferencePage(ReferenceOpenedFrom.News, item));
            }
            else
            {
                await Navigation.PushAsync(new ReferenceShortPage(ReferenceOpenedFrom.News, item));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<ITracker>().TrackPage(AppResources.track_news);

            if (Device.RuntimePlatform == Device.Android)
            {
                MainPage.SetItem(Globals.IndexFromType(this.GetType()), null);

                // Opens the article held back by the constructor or LoadLatestNews. Clearing the
                // flag keeps later appearances from opening it again.
                if (ShouldOpenRefAndroid)
                {
                    OpenReference(OpenItemAndroid);
                    ShouldOpenRefAndroid = false;
                }
            }
        }

        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // The entry below this page on the navigation stack is the page being returned to.
                // When that is StartPage, menu index 0 is passed.
                var prevPage = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];
                if (prevPage.GetType().Equals(typeof(StartPage)))
                {
                    MainPage.SetItem(0, null);
                }
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Derives the row height from the page width. In portrait a width of 400 gives 400 * 3 / 4
        /// = 300; in landscape it gives 400 / 4 = 100. The reload uses false, so it copies the
        /// current items instead of querying the database again.
        /// </summary>
        void NewsPage_SizeChanged(object sender, EventArgs e)
        {
            double listViewItemHeight = 0;
            if (Globals.IsPortraitView(this))
                listViewItemHeight = Width * 3 / 4;
            else
                listViewItemHeight = Width / 4; //landscape-ratio to width
            listView.RowHeight = Convert.ToInt32(listViewItemHeight);
            ReloadListView(false);
        }

        /// <summary>
        /// Unlike OpenReference, this path uses Globals.IsConnected to choose between the full page
        /// and the short page. The selected item is cast to News.
        /// </summary>
        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            var item = (News)e.SelectedItem;

            if (!item.IsRead)
            {
                item.IsRead = true;
                App.Database.UpdateReferenceItem(item);
                ReloadListView(true);
            }
            if (Globals.IsConnected)
            {
                Navigation.PushAsync(new ReferencePage(ReferenceOpenedFrom.News, item));
            }
            else
            {
                Navigation.PushAsync(new ReferenceShortPage(ReferenceOpenedFrom.News, item));
            }

            //Wird benötigt, damit wieder abgewählt wird. Sonst kann ein Element nur einmalig mit dem Cursor aufgerufen werden.
            listView.SelectedItem = null;
        }

        /// <summary>
        /// Pull-to-refresh starts a forced download; LoadNewsAsync ends the refreshing state.
        /// </summary>
        void Handle_Refreshing(object sender, EventArgs e)
        {
            LoadNewsAsync();
        }

        void Globals_NewsLoaded(object sender, EventArgs e)
        {
            // The load is over, so the static event lets go of this page.
            Globals.NewsLoaded -= Globals_NewsLoaded;
            ReloadListView(true);
        }

        /// <summary>
        /// Downloads the primary-language feed. For a small language it then also downloads the
        /// English feed. IsRefreshing is reset on every path before the reload or error alert. A
        /// failure of either download shows the error, and a failed first download skips the second
        /// one.
        /// </summary>
        async void LoadNewsAsync()
        {
            var loaded = await MyDownloader.LoadNews(AppResources.language, true);
            if (loaded) 
            {
                if (Globals.IsSmallLanguage)
                {
                    var loaded_en = await MyDownloader.LoadNews(AppResources.language_en, true);
                    listView.IsRefreshing = false;
                    if (loaded_en)
                    {
                        ReloadListView(true);
                    }
                    else
                    {
                        ShowError();
                    }
                }
                else
                {
                    listView.IsRefreshing = false;
                    ReloadListView(true);
                }
            }
            else
            {
                listView.IsRefreshing = false;
                ShowError();
            }
        }

        /// <summary>
        /// Shows the connection alert on the main thread.
        /// </summary>
        void ShowError()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);
            });
        }

        /// <summary>
        /// With reload true, the items are read fresh from the database. With false, the current
        /// NewsList is copied, or the database is read if NewsList is still null. The work runs in
        /// Task.Run, and the rest of the method continues after the await.
        /// </summary>
        public async void ReloadListView(bool reload)
        {
            ObservableCollection<Reference> list = null;
            await Task.Run(() =>
            {
                if (reload)
                {
                    list = new ObservableCollection<Reference>(App.Database.GetAllNewsItems());
                }
                else
                {
                    if (NewsList == null)
                        list = new ObservableCollection<Reference>(App.Database.GetAllNewsItems());
                    else
                        list = new ObservableCollection<Reference>(NewsList);
                }
            });
            // The list view is bound to NewsList, so it is set back on the main thread.
            NewsList = list;
            SetupPage();
            SetReadButton();
            // The badge callback is optional and is invoked with null sender and arguments.
            if (Globals.UpdateBadge != null)
            {
                Globals.UpdateBadge(null, null); //aktualisiert den Badge in News
            }
        }

        /// <summary>
        /// Sets the visibility of the indicator and placeholder. With no items and a load running,
        /// only the indicator shows. With no items and no load, only the placeholder shows. With
        /// any items, neither shows.
        /// </summary>
        void SetupPage()
        {
            if (NewsList.Count == 0)
            {
                if (Globals.isLoadingNews)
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
        }

        /// <summary>
        /// Rebuilds the toolbar. A "mark all read" button is added at the first unread item, and
        /// the return stops the loop, so there is at most one button and none when every item is
        /// read.
        /// </summary>
        void SetReadButton()
        {
            ToolbarItems.Clear();
            foreach (var item in NewsList)
            {
                if (!item.IsRead)
                {
                    ToolbarItems.Add(new ToolbarItem(null, "icon_checkbox_on", new Action(async () =>
                    {
                        var result = await DisplayAlert(AppResources.hint_all_read_title, AppResources.hint_all_read, AppResources.yes, AppResources.no);
                        if (result)
                        {
                            SetAllRead();
                        }
                    })));
                    return;
                }
            }
        }

        /// <summary>
        /// Marks every news item read in the database off the UI thread, then reloads the list,
        /// which also removes the toolbar button.
        /// </summary>
        async void SetAllRead()
        {
            await Task.Run(() =>
            {
                App.Database.UpdateNewsReadAll();
            });

            ReloadListView(true);
        }
    }
}
