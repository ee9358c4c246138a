/*
 * Builds the side menu's list of navigation entries and binds it to the XAML list view. Each entry
 * pairs a localized title and icon name with the page type to open. The news entry gets a badge
 * from the notification service's current count, which is read on iOS only.
 */
using System.Collections.Generic;
using IndustryReferences.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    public partial class MyNavigationPage : ContentPage
    {
        /// <summary>
        /// Exposes the list view declared in XAML, so other code can reach the menu list.
        /// </summary>
        public MyListView ListView { get { return listView; } }

        /// <summary>
        /// The order of the entries gives their indexes: Start 0, News 1, Search 2, Favorites 3.
        /// ReferencePage.OnAppearing passes these same indexes to MainPage.SetItem.
        /// </summary>
        public List<NavigationItem> NavigationItems = new List<NavigationItem>();

        public MyNavigationPage()
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            //Optik für unseren Navigationsbereich
            string iconBadge = null;
            // On platforms other than iOS the count stays 0, so the news entry gets no badge.
            int currentBadge = 0;
            if (Device.RuntimePlatform == Device.iOS)
            {
                currentBadge = DependencyService.Get<INotification>().GetBadge();
            }
            // A count of 0 leaves the badge null, so no badge text is shown. A count of 5 becomes
            // the text "5".
            if (currentBadge != 0)
            {
                iconBadge = currentBadge.ToString();
            }
            NavigationItems.Add(new NavigationItem { Title = AppResources.menu_start, IconSource = "menu_start", TargetType = typeof(StartPage) });
            NavigationItems.Add(new NavigationItem { Title = AppResources.menu_news, IconSource = "menu_news", TargetType = typeof(NewsPage), Badge = iconBadge });
            // The search entry is the only one that carries parameters: SearchAction.None and a
            // null second value.
            NavigationItems.Add(new NavigationItem { Title = AppResources.menu_search, IconSource = "menu_search", TargetType = typeof(SearchPage), Parameter1 = SearchAction.None, Parameter2 = null });
            NavigationItems.Add(new NavigationItem { Title = AppResources.menu_favorites, IconSource = "menu_favorites", TargetType = typeof(FavoritesPage) });
            NavigationItems.Add(new NavigationItem { Title = AppResources.menu_videos, IconSource = "menu_videos", TargetType = typeof(VideosListPage) });
            NavigationItems.Add(new NavigationItem { Title = AppResources.menu_settings, IconSource = "menu_settings", TargetType = typeof(SettingsPage) });
            NavigationItems.Add(new NavigationItem { Title = AppResources.menu_imprint, IconSource = "menu_imprint", TargetType = typeof(ImprintPage) });
            // The list is assigned once, after all seven entries are added.
            listView.ItemsSource = NavigationItems;
        }
    }
}
