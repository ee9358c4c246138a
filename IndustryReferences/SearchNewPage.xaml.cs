/*
 * Builds a new search from free text, the selected languages and up to 25 filters, then either
 * saves it or runs it. Languages and filters are edited on modal pages that receive this page's
 * own collections. OnAppearing reloads both lists and the button state, which is where changes
 * made on those pages are picked up. LanguageList is the selected subset of LanguageListFull, and
 * each list's height is 41 per row.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using IndustryReferences.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    public partial class SearchNewPage : MyPage
    {
        private ObservableCollection<LanguageItem> _languageList;
        public ObservableCollection<LanguageItem> LanguageList
        {
            get
            {
                return _languageList;
            }
            set
            {
                if (object.Equals(_languageList, value)) return;
                _languageList = value;
                OnPropertyChanged("LanguageList");
            }
        }
        /// <summary>
        /// Holds the shared Globals.InitialLanguageList collection itself. The IsSelected flags of
        /// its items decide what LanguageList shows, and SearchPage's shortcuts read the same
        /// flags.
        /// </summary>
        public ObservableCollection<LanguageItem> LanguageListFull { get; set; }
        private ObservableCollection<FilterItem> _filterList;
        public ObservableCollection<FilterItem> FilterList
        {
            get
            {
                return _filterList;
            }
            set
            {
                if (object.Equals(_filterList, value)) return;
                _filterList = value;
                OnPropertyChanged("FilterList");
            }
        }

        #region -- Public properties --
        public SearchPage CurrentSearchPage { get; set; }
        #endregion

        #region -- Public constructors --
        public SearchNewPage()
        {
            InitializeComponent();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            BindingContext = this;

            SetInitialView();

            languageListView.ItemTemplate = new DataTemplate(typeof(LanguageListCell));
        }
        #endregion
        #region -- Private helpers --

        /// <summary>
        /// Puts the form back to its start state, and is also used by the reset button. It must
        /// create FilterList before ReloadFilterListView, which copies FilterList.
        /// </summary>
        private void SetInitialView()
        {
            LanguageListFull = Globals.InitialLanguageList;

            ReloadLanguageListView();

            FilterList = new ObservableCollection<FilterItem>();

            ReloadFilterListView();

            searchEntry.Text = string.Empty;

            searchEntry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on each appearance, including after the language or filter modal closes, so
            // their edits show up here.
            ReloadLanguageListView();
            ReloadFilterListView();

            SetButtons();

            DependencyService.Get<ITracker>().TrackPage(AppResources.track_new_search);

            if (Device.RuntimePlatform == Device.Android)
                MainPage.SetItem(Globals.IndexFromType(GetType()), null);
        }

        private void Handle_AddLanguage_Clicked(object sender, EventArgs e)
        {
            // Passes LanguageListFull so that the modal toggles the same LanguageItem objects that
            // ReloadLanguageListView filters on return.
            Navigation.PushModalAsync(new Xamarin.Forms.NavigationPage(new SearchLanguagePage(LanguageListFull)) { BarTextColor = Color.White, BarBackgroundColor = Globals.color_bar });
        }

        public void ReloadLanguageListView()
        {
            // For example, five languages with two selected give a LanguageList of 2, set
            // Globals.NewSearchLanguageCount to 2 and a height of 82.
            LanguageList = new ObservableCollection<LanguageItem>(LanguageListFull.Where(language => language.IsSelected).ToList());
            Globals.NewSearchLanguageCount = LanguageList.Count;
            languageListView.HeightRequest = 41 * LanguageList.Count;
        }

        private void Handle_Language_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            // Rows here are display only. Clearing the selection raises the event again with null,
            // and the check above returns early on it.
            languageListView.SelectedItem = null;   
        }

        private void Handle_AddFilter_Clicked(object sender, EventArgs e)
        {
            // When the list already holds 25 filters, an alert is shown and the filter page is not
            // opened.
            if (FilterList.Count == 25)
            {
                DisplayAlert(AppResources.note, AppResources.max_parameter, AppResources.ok);
                return;
            }

            // The filter page receives this page's FilterList and the current search text.
            Navigation.PushModalAsync(new Xamarin.Forms.NavigationPage(new SearchFilterPage(FilterList, null, searchEntry.Text)) { BarTextColor = Color.White, BarBackgroundColor = Globals.color_bar });
        }

        private void Handle_DeleteFilter_Clicked(object sender, EventArgs e)
        {
            // The context menu item's CommandParameter is the row's FilterItem. Because it is
            // removed from the bound collection directly, only the height and the buttons need
            // updating here.
            var selectedFilter = (FilterItem)((MenuItem)sender).CommandParameter;
            FilterList.Remove(selectedFilter);
            filterListView.HeightRequest = 41 * FilterList.Count;
            SetButtons();
        }

        private void ReloadFilterListView()
        {
            // Copying gives FilterList a new reference, so the setter raises PropertyChanged even
            // after the filter page changed the collection in place.
            FilterList = new ObservableCollection<FilterItem>(FilterList);
            filterListView.IsVisible = FilterList.Count != 0;
            filterListView.HeightRequest = 41 * FilterList.Count;
        }

        private void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetButtons();
        }

        private void Handle_Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // Leading and trailing spaces are trimmed when focus leaves, e.g. "  steel " becomes
            // "steel", and text that is only whitespace becomes empty.
            if (string.IsNullOrWhiteSpace(searchEntry.Text))
                searchEntry.Text = string.Empty;
            else
                searchEntry.Text = searchEntry.Text.Trim();
        }

        private void Handle_Filter_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            filterListView.SelectedItem = null;
        }

        private void Handle_SearchReset_Clicked(object sender, EventArgs e)
        {
            SetInitialView();
            SetButtons();
        }

        private void Handle_SearchSave_Clicked(object sender, EventArgs e)
        {
            // InsertSearchItem's result picks one of three alerts: saved, already saved or failed.
            // Any other result shows nothing.
            Search currentSearch = new Search(searchEntry.Text, LanguageList, FilterList, false, true);
            ResultType result = App.Database.InsertSearchItem(currentSearch, InsertSearchType.Save);

            if (result == ResultType.Ok)
                DisplayAlert(AppResources.note, AppResources.search_saved, AppResources.ok);
            else if (result == ResultType.AlreadySaved)
                DisplayAlert(AppResources.note, AppResources.search_already_saved, AppResources.ok);
            else if (result == ResultType.Error)
                DisplayAlert(AppResources.note, AppResources.search_saved_failed, AppResources.ok);
        }

        private void Handle_SearchStart_Clicked(object sender, EventArgs e)
        {
            if (Globals.IsConnected)
            {
                // Runs only when connected. The results page gets the stored item that
                // GetEqualSearchItem returns for this search, not the local currentSearch.
                Search currentSearch = new Search(searchEntry.Text, LanguageList, FilterList, true, false);

                App.Database.InsertSearchItem(currentSearch, InsertSearchType.Search);
                Navigation.PushAsync(new SearchResultsCarouselPage(App.Database.GetEqualSearchItem(currentSearch)));
            }
            else
                DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);
        }


        private void SetButtons()
        {
            // Search and Save are enabled when there is non-blank text or at least one filter; the
            // language selection is not checked. For example, text "  " with no filters disables
            // both.
            if (string.IsNullOrWhiteSpace(searchEntry.Text) && FilterList.Count == 0)
            {
                searchButton.IsEnabled = false;
                saveButton.IsEnabled = false;
            }
            else
            {
                searchButton.IsEnabled = true;
                saveButton.IsEnabled = true;
            }
        }
        #endregion
    }
}
