/*
 * Fills the info screen's text in code. Each of three sections gets a header from the resources
 * and a body of bullet lines. The first section gets a third bullet only on iOS, so Android shows
 * two. Done pops the modal stack, so the page has to be shown with PushModalAsync.
 */
using System;
using System.Text;
using IndustryReferences.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class InfoPage : ContentPage
	{
		public InfoPage ()
		{
			InitializeComponent ();

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            DependencyService.Get<ITracker>().TrackPage (AppResources.track_info);

            this.header1.Text = AppResources.header1;
            StringBuilder strText1 = new StringBuilder ();
            strText1.Append ("• " + AppResources.text1_1);
            // AppendLine runs before each later bullet, not after each one, so the text has no
            // trailing newline: three bullets give two line breaks.
            strText1.AppendLine ();
            strText1.Append ("• " + AppResources.text1_2);
            if (Device.RuntimePlatform == Device.iOS)
            {
                strText1.AppendLine ();
                strText1.Append ("• " + AppResources.text1_3);
            }
            this.text1.Text = strText1.ToString ();

            this.header2.Text = AppResources.header2;
            StringBuilder strText2 = new StringBuilder ();
            strText2.Append ("• " + AppResources.text2_1);
            strText2.AppendLine ();
            strText2.Append ("• " + AppResources.text2_2);
            this.text2.Text = strText2.ToString ();

            this.header3.Text = AppResources.header3;
            StringBuilder strText3 = new StringBuilder ();
            strText3.Append ("• " + AppResources.text3_1);
            strText3.AppendLine ();
            strText3.Append ("• " + AppResources.text3_2);
            strText3.AppendLine ();
            strText3.Append ("• " + AppResources.text3_3);
            this.text3.Text = strText3.ToString ();
        }

		void Handle_Done_Clicked (object sender, EventArgs e)
		{
			// Passing true animates the dismissal.
			this.Navigation.PopModalAsync (true);
		}
	}
}
