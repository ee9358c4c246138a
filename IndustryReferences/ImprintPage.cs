/*
 * Shows the app's imprint screen. The constructor sets the version label for the running platform
 * and reports a page view to the tracker. Each button pushes an ImprintWebPage with a different
 * ImprintType onto the navigation stack. Two tap handlers open URLs from the resources. On
 * Android, OnAppearing re-selects this page in the main menu.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IndustryReferences.Resources;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class ImprintPage : ContentPage
	{
		public ImprintPage ()
		{
	        InitializeComponent ();

            // Keeps the page's content inside the iOS safe area; the setting is iOS-specific and
            // does not affect other platforms.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
			
			// Platforms other than iOS and Android leave the label with the text set in XAML. Each
			// platform has its own version number string.
			if (Device.RuntimePlatform == Device.iOS)
            {
                this.versionLabel.Text = AppResources.version + " " + AppResources.version_number_ios;
            }
			else if (Device.RuntimePlatform == Device.Android)
            {
                this.versionLabel.Text = AppResources.version + " " + AppResources.version_number_android;
            }
			DependencyService.Get<ITracker>().TrackPage (AppResources.track_imprint);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (Device.RuntimePlatform == Device.Android)
			{
				// On Android, selects this page's menu entry; the index comes from this page's
				// type.
				MainPage.SetItem(Globals.IndexFromType(this.GetType()), null);
			}

		}

		void Handle_Imprint_Clicked (object sender, EventArgs e)
		{
			this.Navigation.PushAsync (new ImprintWebPage (ImprintType.Imprint));
		}

		void Handle_DS_Clicked (object sender, EventArgs e)
		{
			this.Navigation.PushAsync (new ImprintWebPage (ImprintType.PrivacyPolicy));
		}

		void Handle_NB_Clicked (object sender, EventArgs e)
		{
			this.Navigation.PushAsync (new ImprintWebPage (ImprintType.TermsOfUse));
		}

		void Handle_OSS_Clicked (object sender, EventArgs e)
		{
			this.Navigation.PushAsync (new ImprintWebPage (ImprintType.OpenSource));
		}

        void Handle_Url1_Tapped(object sender, EventArgs e)
        {
            // new Uri throws UriFormatException if the resource string is not an absolute URI.
            Device.OpenUri(new Uri(AppResources.siemens_automation_url));
        }

        void Handle_Url2_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppResources.siemens_refcenter_url));
        }
    }
}
