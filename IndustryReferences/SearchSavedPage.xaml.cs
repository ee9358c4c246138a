/*
 * Lists the saved searches held in App.Database and reloads them each time the page appears. A
 * tapped search opens in SearchResultsCarouselPage only when online, and a context action deletes
 * an entry from both the list and the database.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using IndustryReferences.Resources;

namespace IndustryReferences
{
    public partial class SearchSavedPage : MyPage
    {
        ObservableCollection<Search> _searchSavedList;
        public ObservableCollection<Search> SearchSavedList
        {
            get { return _searchSavedList; }
            set
            {
                if (Equals(_searchSavedList, value))
                {
                    return;
                }
                _searchSavedList = value;
                OnPropertyChanged("SearchSavedList");
            }
        }

        public SearchSavedPage()
        {
            InitializeComponent();

            this.BindingContext = this;

            ReloadListView();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            ReloadListView();
            DependencyService.Get<ITracker>().TrackPage(AppResources.track_saved_search);

            if (Device.RuntimePlatform == Device.Android)
            {
                MainPage.SetItem(Globals.IndexFromType(GetType()), null);
            }
        }

        void ReloadListView()
        {
            // A new collection each time makes the setter notify the bound list.
            SearchSavedList = new ObservableCollection<Search>(App.Database.GetSearchSavedItems());
        }

        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            var tapped = (Search)e.SelectedItem;
            if (Globals.IsConnected)
            {
                // Opening a saved search also marks it as history and refreshes its date, and both
                // changes are saved before navigating.
                tapped.IsHistory = true;
                tapped.UpdateDate();
                App.Database.UpdateSearchItem(tapped);
                Navigation.PushAsync(new SearchResultsCarouselPage(tapped));
            }
            else
            {
                // Offline, nothing is changed or saved; only the alert is shown.
                DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);
            }
			// Clearing the selection lets the same row be tapped again, and the resulting null
			// selection is ignored by the early return.
			listView.SelectedItem = null;
		}

        void Handle_Delete_Clicked(object sender, EventArgs e)
        {
            // The context MenuItem carries the bound Search as its CommandParameter. It is removed
            // from the bound collection first, so the row disappears, and then deleted from the
            // database.
            var item = (Search)((MenuItem)sender).CommandParameter;
            SearchSavedList.Remove(item);
            App.Database.DeleteSearchSavedItem(item);
        }
    }
}
