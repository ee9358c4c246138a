/*
 * Shows one results page per language in the search's LanguageList, in list order, plus a save
 * toolbar button while the search is not saved. Tapping the button sets IsSaved, stores the
 * search, shows an alert and rebuilds the toolbar, which then has no button.
 */
using IndustryReferences.Resources;
using Xamarin.Forms;

namespace IndustryReferences
{
    public partial class SearchResultsCarouselPage : MyCarouselPage
    {
        #region -- Public properties --
        public Search CurrentSearch { get; set; }
        public int PageIndex { get; set; }
        #endregion

        #region -- Public constructors --
        public SearchResultsCarouselPage(Search search)
        {
            InitializeComponent();

            CurrentSearch = search;

            Title = AppResources.search_results;

            // An empty LanguageList leaves the carousel with no child pages.
            foreach (var language in CurrentSearch.LanguageList)
            {
                var searchResultsPage = new SearchResultsPage(CurrentSearch, language);
                Children.Add(searchResultsPage);
            }

            SetSaveButton();
        }
        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();

            DependencyService.Get<ITracker>().TrackPage(AppResources.track_search_results);

            if (Device.RuntimePlatform == Device.Android)
                MainPage.SetItem(Globals.IndexFromType(GetType()), null);
        }

        private void SetSaveButton()
        {
            // Clearing first keeps repeated calls from stacking duplicate buttons. An already
            // saved search ends with an empty toolbar.
            ToolbarItems.Clear();

            if (CurrentSearch.IsSaved)
                return;

            // "tb_save_search" is passed as the toolbar item's icon. Calling SetSaveButton again
            // after saving removes this button.
            ToolbarItems.Add(new ToolbarItem(null, "tb_save_search", () =>
            {
                CurrentSearch.IsSaved = true;
                App.Database.UpdateSearchItem(CurrentSearch);
                DisplayAlert(AppResources.note, AppResources.search_saved, AppResources.ok);
                SetSaveButton();
            }));
        }
    }
}
