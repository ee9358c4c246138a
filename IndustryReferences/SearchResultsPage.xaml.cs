/*
 * Shows one language's results for a search as a paged list. Pages come from
 * MyDownloader.LoadSearch and are appended to ResultsList, which the XAML binds to because the
 * page is its own BindingContext. The constructor shows the spinner and starts the first load, and
 * Handle_ItemAppearing starts each later load when the last row scrolls into view. IsLoading is
 * shared by the loader, that handler and ReloadListView: it keeps a second request from starting
 * and decides whether an empty list shows the spinner or the placeholder. SearchIndex counts the
 * pages received so far.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using IndustryReferences.Resources;

namespace IndustryReferences
{
    public partial class SearchResultsPage : MySearchForceTouchView
    {
        ObservableCollection<Reference> _resultsList;
        public ObservableCollection<Reference> ResultsList
        {
            get { return _resultsList; }
            set
            {
                // Setting the same instance raises no change notification; ReloadListView always
                // passes a fresh collection, so its assignments always notify.
                if (Equals(_resultsList, value))
                {
                    return;
                }
                _resultsList = value;
                OnPropertyChanged("ResultsList");
            }
        }

        string _headerTitle;
        public string HeaderTitle
        {
            get { return _headerTitle; }
            set
            {
                _headerTitle = value;
                OnPropertyChanged("HeaderTitle");
            }
        }

		Search CurrentSearch { get; set; }

        LanguageItem CurrentLanguage { get; set; }

        int SearchIndex { get; set; }

        /// <summary>
        /// Starts as true because the constructor starts a load at once, so a SizeChanged before
        /// the first response shows the spinner rather than the placeholder.
        /// </summary>
        bool IsLoading = true;

        public SearchResultsPage(Search search, LanguageItem language)
        {
            InitializeComponent();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            this.BindingContext = this;

            this.SizeChanged += SearchResultsPage_SizeChanged;

            HeaderTitle = language.LanguageString;

            activityIndicator.IsVisible = true;
            activityIndicator.IsRunning = true;

            CurrentSearch = search;
            CurrentLanguage = language;

            SetArrows();

            ResultsList = new ObservableCollection<Reference>();

            LoadSearchAsync();
        }

        /// <summary>
        /// Hides the arrow on a side with no neighbouring language. For example, with three
        /// languages and the current one at index 2, only the left arrow shows; with a single
        /// language both are hidden.
        /// </summary>
        void SetArrows()
        {
            if(CurrentSearch.LanguageList.Count == 1)
            {
                arrowLeft.IsVisible = false;
                arrowRight.IsVisible = false;
                return;
            }

            int index = CurrentSearch.LanguageList.IndexOf(CurrentLanguage);

            if(index == 0)
            {
                arrowLeft.IsVisible = false;
                arrowRight.IsVisible = true;
            }
            else if(index == CurrentSearch.LanguageList.Count - 1)
            {
                arrowLeft.IsVisible = true;
                arrowRight.IsVisible = false;
            }
            else
            {
                arrowLeft.IsVisible = true;
                arrowRight.IsVisible = true;
            }
        }

        void SearchResultsPage_SizeChanged(object sender, EventArgs e)
        {
            // Rows take three quarters of the width in portrait and a quarter in landscape. For
            // example, a width of 400 gives rows 300 high, and a width of 800 gives rows 200 high.
            double desiredImageHeight = 0;
            if (Globals.IsPortraitView(this))
            {
                desiredImageHeight = Width * .75;
            }
            else
            {
                desiredImageHeight = Width / 4;
            }
            listView.RowHeight = Convert.ToInt32(desiredImageHeight);

            // Rebinds the list with a fresh collection after the row height changes.
            ReloadListView();
        }

        async void LoadSearchAsync()
        {
            // Pages are requested 1-based, so the first call asks for page 1 while SearchIndex is
            // still 0.
            var results = await MyDownloader.LoadSearch(SearchIndex + 1, CurrentSearch, CurrentLanguage);

            // Cleared after each response, whether it succeeded or failed, so an empty list from
            // now on shows the placeholder instead of the spinner.
            IsLoading = false;

            activityIndicator.IsVisible = false;
            activityIndicator.IsRunning = false;

			// The count is appended to the header only when TotalCount is non-zero, for example a
			// header of "English (55)".
			if(CurrentLanguage.TotalCount == 0)
			{
                HeaderTitle = CurrentLanguage.LanguageString;
            }
			else
			{
                HeaderTitle = $"{CurrentLanguage.LanguageString} ({CurrentLanguage.TotalCount})";
			}

            if (results != null)
            {
                // SearchIndex advances only on success, so after a failure the next trigger asks
                // for the same page again.
                SearchIndex++;
                foreach (var item in results)
                {
                    ResultsList.Add(item);
                }
                ReloadListView();
            }
            else
            {
                // Shows the connection alert on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);
                });
            }
        }

        void ReloadListView()
        {
            // Copying into a new instance makes the ResultsList setter raise PropertyChanged,
            // because the new collection is never Equal to the old one.
            ResultsList = new ObservableCollection<Reference>(ResultsList);

            if (ResultsList.Count == 0)
            {
                if (IsLoading)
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

            // An empty-string footer stays while more results exist and at least one is shown, and
            // null removes it. For example, 20 of 55 keeps the footer and 55 of 55 drops it.
            if (ResultsList.Count < CurrentLanguage.TotalCount && ResultsList.Count > 0)
            {
                listView.Footer = "";
            }
            else
            {
                listView.Footer = null;
            }
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end of this handler raises the event again with null,
            // which returns here.
            if (e.SelectedItem == null)
            {
                return;
            }

            var tapped = (Reference)e.SelectedItem;
            // Online, the full ReferencePage opens; offline, ReferenceShortPage opens instead.
            if (Globals.IsConnected)
            {
                Navigation.PushAsync(new ReferencePage(ReferenceOpenedFrom.Search, tapped, null));
            }
            else
            {
                Navigation.PushAsync(new ReferenceShortPage(ReferenceOpenedFrom.Search, tapped));
            }
            listView.SelectedItem = null;
        }

        void Handle_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // The next page is requested only when no page is loading, the last item currently
            // in the list scrolls into view and TotalCount says more exist.
            if (!IsLoading && ResultsList.Count < CurrentLanguage.TotalCount &&
                ((Reference)e.Item).Equals(ResultsList[ResultsList.Count - 1]))
            {
                // Set before the call so further ItemAppearing events during the request cannot
                // start a second load.
                IsLoading = true;
                LoadSearchAsync();
            }
        }
    }
}
