/*
 * Shows one of four bundled HTML documents, chosen by ImprintType, in a web view and sends web
 * links to the system browser. The constructor picks a localized title and file name, reads the
 * matching embedded resource from the App assembly into a string and hands it to the web view as
 * inline HTML. On Android, appearing also reports this page's menu index to MainPage so the menu
 * highlight follows the page.
 */
using System;
using System.IO;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using IndustryReferences.Resources;

namespace IndustryReferences
{
    public partial class ImprintWebPage : ContentPage
    {
        public ImprintWebPage(ImprintType type)
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            string filename = "";

            switch (type)
            {
                case ImprintType.Imprint:
                    Title = AppResources.menu_imprint;
                    filename = AppResources.imprint_file;
                    break;

                case ImprintType.PrivacyPolicy:
                    Title = AppResources.privacy_policy;
                    filename = AppResources.privacy_policy_file;
                    break;

                case ImprintType.TermsOfUse:
                    Title = AppResources.terms_of_use;
                    filename = AppResources.terms_of_use_file;
                    break;

                case ImprintType.OpenSource:
                    Title = AppResources.open_source;

                    // The open-source notice has a separate file per platform.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        filename = AppResources.open_source_file_ios;
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        filename = AppResources.open_source_file_android;
                    }

                    break;
            }

            // Embedded resource names are the default namespace and folder joined by dots, so the
            // file must sit in the Resources folder of the assembly that holds App.
            var resourceName = "IndustryReferences.Resources." + filename;

            var assembly = typeof(App).GetTypeInfo().Assembly;
            var stream = assembly.GetManifestResourceStream(resourceName);

            var html = "";

            using (var reader = new StreamReader(stream))
            {
                html = reader.ReadToEnd();
            }

            var htmlSource = new HtmlWebViewSource();
            htmlSource.Html = html;
            webView.Source = htmlSource;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                MainPage.SetItem(Globals.IndexFromType(GetType()), null);
            }
        }

        /// <summary>
        /// Only http and https links leave the app: they open in the system browser and the in-view
        /// navigation is cancelled, while other schemes load inside the web view.
        /// </summary>
        void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            Uri uri = new Uri(e.Url);

            if (uri.Scheme.Equals("http") || uri.Scheme.Equals("https"))
            {
                Device.OpenUri(uri);
                e.Cancel = true;
            }
        }
    }
}
