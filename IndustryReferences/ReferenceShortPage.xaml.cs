/*
 * Shows one Reference as a page titled with its news title, switching between a portrait view and
 * a landscape view that are both built once in the constructor. Each size change swaps which of
 * the two stored views is the page's Content, so rotating reuses the same instances. On Android,
 * each appearance tells MainPage which tab opened the page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IndustryReferences.Resources;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    public partial class ReferenceShortPage : ContentPage
    {
        private ReferenceShortPortrait PortraitView { get; set; }
        private ReferenceShortLandscape LandscapeView { get; set; }
        /// <summary>
        /// Set once in the constructor and read only by OnAppearing to choose the tab index.
        /// </summary>
        private ReferenceOpenedFrom CurrentReferenceOpenedFrom { get; set; }

        public ReferenceShortPage(ReferenceOpenedFrom openedFrom, Reference item)
        {
            InitializeComponent();
            // Keeps the page's content inside the iOS safe area.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            this.Title = item.NewsTitle;
            CurrentReferenceOpenedFrom = openedFrom;
            PortraitView = new ReferenceShortPortrait(item);
            LandscapeView = new ReferenceShortLandscape(item);
            // Content is assigned only by this handler, so until the first size change the page
            // shows whatever InitializeComponent set.
            this.SizeChanged += ReferenceShortPage_SizeChanged;
            // Tracking runs once per construction, not on each appearance.
            DependencyService.Get<ITracker>().TrackPage(AppResources.track_reference);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, so returning to this page marks its source tab again.
            // Start maps to 0, News to 1, Search to 2 and Favorites to 3; any other source marks
            // nothing.
            if (Device.RuntimePlatform == Device.Android)
            {
                if (CurrentReferenceOpenedFrom == ReferenceOpenedFrom.Start)
                {
                    MainPage.SetItem.Invoke(0, null);
                }

                if (CurrentReferenceOpenedFrom == ReferenceOpenedFrom.News)
                {
                    MainPage.SetItem.Invoke(1, null);
                }

                if (CurrentReferenceOpenedFrom == ReferenceOpenedFrom.Search)
                {
                    MainPage.SetItem.Invoke(2, null);
                }

                if (CurrentReferenceOpenedFrom == ReferenceOpenedFrom.Favorites)
                {
                    MainPage.SetItem.Invoke(3, null);
                }
            }
        }

        private void ReferenceShortPage_SizeChanged(object sender, EventArgs e)
        {
            var isPortrait = Globals.IsPortraitView(this);
            if (isPortrait)
                Content = PortraitView;
            else
                Content = LandscapeView;
        }
    }
}
