/*
 * Shows a single image from the given URI inside the iOS safe area, and closes itself when its
 * button is clicked.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace IndustryReferences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePageiOS : ContentPage
    {
        public ImagePageiOS(Uri uri)
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
			myImage.Source = uri;
        }

        void Handle_Clicked(object sender, System.EventArgs e)
        {
            // This pops the modal stack, so the page has to be shown modally for it to close.
            Navigation.PopModalAsync(true);
        }
    }
}
