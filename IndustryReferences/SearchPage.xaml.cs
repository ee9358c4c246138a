/*
 * Shows the stored search history and starts searches, either from taps or from a SearchAction
 * passed to the constructor. New opens SearchNewPage. Text runs a search for the given text, and
 * Filter parses a "key=…&title=…" value into one filter and runs it. Error only shows the
 * parameter alert. Text and Filter runs need a connection, use the languages flagged selected in
 * Globals.InitialLanguageList, insert the search into the database and open the results carousel.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using IndustryReferences.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    public partial class SearchPage : ContentPage
    {
        private ObservableCollection<Search> _searchRequestList;
        public ObservableCollection<Search> SearchRequestList
        {
            get
            {
                return _searchRequestList;
            }
            set
            {
                if (object.Equals(_searchRequestList, value)) return;
                _searchRequestList = value;
                OnPropertyChanged("SearchRequestList");
            }
        }

        #region -- Public properties --
        public Search CurrentSearch { get; set; }
        #endregion

        #region -- Public constructors --
        public SearchPage(SearchAction action = SearchAction.None, string searchValue = null)
        {
            InitializeComponent();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            BindingContext = this;

            // History is loaded before any navigation that an action may trigger.
            ReloadListView();
            if (action == SearchAction.New)
                Navigation.PushAsync(new SearchNewPage());
            else if (action == SearchAction.Text)
            {
                // Connection is checked before the value, so an offline run with a blank value
                // shows the connection alert, not the parameter alert.
                if (Globals.IsConnected)
                {
                    if (string.IsNullOrWhiteSpace(searchValue))
                    {
                        ShowParameterError();
                        return;
                    }

                    // Text-only search: no filters, and the languages currently flagged in the
                    // shared global list.
                    Search currentSearch = new Search(searchValue, new ObservableCollection<LanguageItem>(Globals.InitialLanguageList.Where(language => language.IsSelected).ToList()), new ObservableCollection<FilterItem>(), true, false);

                    App.Database.InsertSearchItem(currentSearch, InsertSearchType.Search);
                    Navigation.PushAsync(new SearchResultsCarouselPage(App.Database.GetEqualSearchItem(currentSearch)));
                }
                else
                    Device.BeginInvokeOnMainThread(() => { DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok); });
            }
            else if (action == SearchAction.Filter)
            {

                if (!Globals.IsConnected)
                {
                    Device.BeginInvokeOnMainThread(() => { DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok); });
                    return;
                }

                if (string.IsNullOrWhiteSpace(searchValue))
                {
                    ShowParameterError();
                    return;
                }

                // A quick substring check before parsing. The exact names and their order are
                // checked after splitting.
                if (!searchValue.Contains("key") || !searchValue.Contains("title"))
                {
                    ShowParameterError();
                    return;
                }

                try
                {
                    // Example: "key=12&title=Steel" splits into ["key=12","title=Steel"], then
                    // ["key","12"] and ["title","Steel"], giving a filter titled "Steel" with
                    // value "key_12". Key must come first, so "title=Steel&key=12" fails the name
                    // check. A missing '&' or '=' throws an index error, which the catch turns
                    // into the parameter alert. Pieces after a second '=' are ignored, so
                    // "key=1=2" yields key "1".
                    var filterArray = searchValue.Split('&');
                    var keyArray = filterArray[0].Split('=');
                    var titleArray = filterArray[1].Split('=');

                    if (!keyArray[0].Equals("key") || !titleArray[0].Equals("title"))
                    {
                        ShowParameterError();
                        return;
                    }

                    var key = keyArray[1];
                    var title = titleArray[1];

                    if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(title))
                    {
                        ShowParameterError();
                        return;
                    }

                    FilterItem filter = new FilterItem(title, $"key_{key}", true);
                    ObservableCollection<FilterItem> filterList = new ObservableCollection<FilterItem>
                        {
                            filter
                        };

                    // A filter-only search: empty text and the single parsed filter.
                    Search currentSearch = new Search(string.Empty, new ObservableCollection<LanguageItem>(Globals.InitialLanguageList.Where(language => language.IsSelected).ToList()), filterList, true, false);

                    App.Database.InsertSearchItem(currentSearch, InsertSearchType.Search);
                    Navigation.PushAsync(new SearchResultsCarouselPage(App.Database.GetEqualSearchItem(currentSearch)));
                }
                catch (Exception)
                {
                    // Any exception from parsing, the database calls or navigation in the try
                    // block ends in the parameter alert.
                    ShowParameterError();
                }
            }
            else if (action == SearchAction.Error)
                ShowParameterError();
        }
        #endregion

        /// <summary>
        /// The alert is queued on the main thread, the same way the constructor's connection alerts
        /// are.
        /// </summary>
        private void ShowParameterError()
        {
            Device.BeginInvokeOnMainThread(() => { DisplayAlert(AppResources.note, AppResources.error_parameter, AppResources.ok); });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ReloadListView();

            DependencyService.Get<ITracker>().TrackPage(AppResources.track_search);

            if (Device.RuntimePlatform == Device.Android)
                MainPage.SetItem(Globals.IndexFromType(GetType()), null);
        }

        private void ReloadListView()
        {
            // Replaces the whole collection from the database, so the setter raises
            // PropertyChanged on every reload.
            SearchRequestList = new ObservableCollection<Search>(App.Database.GetSearchHistoryItems());
        }

        private void Handle_NewSearch_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchNewPage());
        }

        private void Handle_OpenSearch_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SearchSavedPage());
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            var searchItem = (Search)e.SelectedItem;

            if (Globals.IsConnected)
            {
                // When online, the item's date is updated and stored before its results open.
                // Offline, only the alert is shown. The selection is cleared either way, and the
                // null event this raises is ignored by the check above.
                searchItem.UpdateDate();
                App.Database.UpdateSearchItem(searchItem);

                Navigation.PushAsync(new SearchResultsCarouselPage(searchItem));
            }
            else
                DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);

            listView.SelectedItem = null;
        }

        private void Handle_Delete_Clicked(object sender, EventArgs e)
        {
            // The context menu's CommandParameter is the history row's Search. It is removed from
            // the bound list and from the database.
            var searchItem = (Search)((MenuItem)sender).CommandParameter;

            SearchRequestList.Remove(searchItem);
            App.Database.DeleteSearchHistoryItem(searchItem);
        }
    }
}
