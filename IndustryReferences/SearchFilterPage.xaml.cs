using System;
using System.Collections.ObjectModel;
using System.Linq;
using IndustryReferences.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    public partial class SearchFilterPage : ContentPage
    {
        private ObservableCollection<FilterItem> _childFilterList;
        public ObservableCollection<FilterItem> ChildFilterList
        {
            get
            {
                return _childFilterList;
            }
            set
            {
                if (object.Equals(_childFilterList, value)) return;
                _childFilterList = value;
                OnPropertyChanged("ChildFilterList");
            }
        }

        // The list of the new search that a chosen filter is added to. Every level gets the same
        // instance.
        private readonly ObservableCollection<FilterItem> _filterList;
        // The filter whose children are shown; null at the root.
        private readonly FilterItem _parent;
        // Not used on this page; it is only handed on to the next level.
        private readonly string _searchText;

        #region -- Public constructors --
        public SearchFilterPage(ObservableCollection<FilterItem> filterList, FilterItem parent, string searchText)
        {
            InitializeComponent();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            BindingContext = this;

            _filterList = filterList;
            _parent = parent;
            _searchText = searchText;

            Title = parent == null ? AppResources.filter_title : parent.Name;

            ChildFilterList = new ObservableCollection<FilterItem>();

            // Not awaited, so the constructor returns while the spinner shows.
            LoadFilterAsync();
        }
        #endregion

        /// <summary>
        /// Loads the children of the parent filter; the root level is asked for with an empty key.
        /// </summary>
        private async void LoadFilterAsync()
        {
            activityIndicator.IsVisible = true;
            activityIndicator.IsRunning = true;
            placeholderLabel.IsVisible = false;

            FilterItem filterItem = _parent ?? new FilterItem { Key = "" };
            var loadedList = new ObservableCollection<FilterItem>();
            ResultType result = await MyDownloader.LoadFilter(filterItem, loadedList);

            activityIndicator.IsVisible = false;
            activityIndicator.IsRunning = false;

            if (result == ResultType.Ok)
            {
                ChildFilterList = loadedList;
                placeholderLabel.IsVisible = ChildFilterList.Count == 0;
            }
            else if (result == ResultType.NoFilter)
                placeholderLabel.IsVisible = true;
            else
                await DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);
        }

        /// <summary>
        /// A filter with children opens the next level on the same navigation stack. A filter
        /// without children is added to the search, unless a filter with the same key is already
        /// there, and the modal filter pages are closed.
        /// </summary>
        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;

            var selectedFilter = (FilterItem)e.SelectedItem;
            ((MyListView)sender).SelectedItem = null;

            if (selectedFilter.HasSubkey)
                Navigation.PushAsync(new SearchFilterPage(_filterList, selectedFilter, _searchText));
            else
            {
                if (!_filterList.Any(filter => filter.Key == selectedFilter.Key))
                    _filterList.Add(selectedFilter);

                Navigation.PopModalAsync();
            }
        }
    }
}
