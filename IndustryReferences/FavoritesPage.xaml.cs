/*
 * Lists the user's favorite references and opens one when it is tapped. The page binds to itself,
 * so the XAML list view reads FavoritesList. Every reload assigns a fresh collection to that
 * property, which raises the change notice. Size changes drive the layout: they refresh
 * Globals.CurrentIsPortrait, set the row height, and then reload so the list rebuilds its rows
 * with the matching template.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using IndustryReferences.Resources;

namespace IndustryReferences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritesPage : MyFavoritesForceTouchView
    {
        ObservableCollection<Reference> _favoritesList;

        public bool test { get; set; }

        public ObservableCollection<Reference> FavoritesList
        {
            get { return _favoritesList; }
            set
            {
                // Equals on two of these collections compares references, so assigning the same
                // instance again raises no notice. ReloadListView relies on always passing a new
                // collection.
                if (Equals(_favoritesList, value)) return;
                _favoritesList = value;
                OnPropertyChanged("FavoritesList");
            }
        }

        public FavoritesPage()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // Makes the page its own binding source, so XAML bindings to FavoritesList resolve
            // against this instance.
            BindingContext = this;
			SizeChanged += FavoritesPage_SizeChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<ITracker>().TrackPage(AppResources.track_favorites);
            if(Device.RuntimePlatform == Device.Android)
            {
                // On Android only, passes this page's menu index to MainPage.SetItem along with
                // null. IndexFromType gives 3 for FavoritesPage.
                MainPage.SetItem(Globals.IndexFromType(this.GetType()), null);
            }
        }

        void FavoritesPage_SizeChanged(object sender, EventArgs e)
        {
            double itemHeight = 0;
            // IsPortraitView also stores its result in Globals.CurrentIsPortrait, which the
            // template selectors read during the reload below.
            if (Globals.IsPortraitView(this))
            {
                // Rows are three quarters of the width in portrait and a quarter in landscape; for
                // example, a 400-wide portrait page gets 300-high rows.
                itemHeight = (this.Width * .75);
            }
            else
            {
                itemHeight = (this.Width * .25);
            }

            listView.RowHeight = Convert.ToInt32(itemHeight);
            // Passing false reuses the loaded favorites instead of querying the database, but
            // still hands the list view a new collection, so its rows are rebuilt at the new
            // height.
            ReloadListView(false);
        }

        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null at the end fires this handler again with no item;
            // returning here stops that second call.
            if (e.SelectedItem == null)
            {
                return;
            }

            Favorite selected = (Favorite)e.SelectedItem;

			// When online, the full ReferencePage also receives this page; when offline, the short
			// page is used.
			if (Globals.IsConnected)
            {
                Navigation.PushAsync(new ReferencePage(ReferenceOpenedFrom.Favorites, selected, this));
            }
            else 
            { 
                Navigation.PushAsync(new ReferenceShortPage(ReferenceOpenedFrom.Favorites, selected));
            }

            // Clears the selection so the same favorite can be tapped again.
            listView.SelectedItem = null;
        }

        /// <summary>
        /// With reload true, the favorites always come from the database. With false, the database
        /// is read only on first use, and otherwise the current list is copied. This work runs off
        /// the UI thread.
        /// </summary>
        public async void ReloadListView(bool reload)
        {
            ObservableCollection<Reference> list = null;
            await Task.Run(() => {
                if (reload)
                {
                    list = new ObservableCollection<Reference>(App.Database.GetAllFavoriteItems());
                }
                else
                {                    
                    if (FavoritesList == null)
                    {
                        list = new ObservableCollection<Reference>(App.Database.GetAllFavoriteItems());
                    }
                    else
                    {                        
                        list = new ObservableCollection<Reference>(FavoritesList);
                    }
                }
            });
            // The list view is bound to FavoritesList, so it is set back on the main thread.
            FavoritesList = list;
            if (FavoritesList.Count == 0)
            {
                placeholderLabel.IsVisible = true;
            }
            else 
            {
                placeholderLabel.IsVisible = false;
            }
        }
    }
}
