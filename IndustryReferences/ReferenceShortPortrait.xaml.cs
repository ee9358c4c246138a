/*
 * Portrait summary view bound to one reference; tapping the image opens its thumbnail in a modal,
 * platform-specific image page.
 */
using System;
using Xamarin.Forms;

namespace IndustryReferences
{
    public partial class ReferenceShortPortrait : ContentView
    {
        private Reference CurrentItem { get; set; }

        public ReferenceShortPortrait(Reference item)
        {
            InitializeComponent();
            CurrentItem = item;
            BindingContext = CurrentItem;
        }

        /// <summary>
        /// Thumbnail must be an absolute URI string, or the Uri constructor throws; on platforms
        /// other than iOS and Android nothing happens.
        /// </summary>
        void Handle_Image_Tapped(object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                Navigation.PushModalAsync(new ImagePageiOS(new Uri(CurrentItem.Thumbnail)));
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                Navigation.PushModalAsync(new ImagePageAndroid(new Uri(CurrentItem.Thumbnail)));
            }
        }
    }
}
