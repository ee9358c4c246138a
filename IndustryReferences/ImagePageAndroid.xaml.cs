/*
 * Shows a single image, loaded from the URI passed in, in the page's XAML image control.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IndustryReferences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePageAndroid : ContentPage
    {
        public ImagePageAndroid(Uri uri)
        {
            InitializeComponent();
            myImage.Source = uri;
        }
    }
}
