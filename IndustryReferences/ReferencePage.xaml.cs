/*
 * Shows one reference article in a web view. It downloads the article's HTML from a URL built from
 * the reference's language and file name, swaps a CSS marker for the stylesheet of the chosen text
 * size, and loads the result. Navigation requests from the web view are intercepted. Images, PDFs,
 * web links and mail links are routed to native pages, the browser or the mail composer, while the
 * article's own load is allowed through. Toolbar handlers toggle the favorite state and share the
 * title and URL. On Android, two flags guard against navigation events firing twice and are reset
 * whenever the page appears.
 */
using System;
using System.IO;
using System.Net.Http;
using IndustryReferences.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    public partial class ReferencePage : ContentPage
    {
        /// <summary>
        /// Decides which menu index OnAppearing passes on Android.
        /// </summary>
        ReferenceOpenedFrom CurrentReferenceOpenedFrom;
        /// <summary>
        /// Set from whichever CSS marker GenerateHTML finds; it keeps its default value when
        /// neither marker is present.
        /// </summary>
        ReferenceType CurrentReferenceType;
        Reference CurrentReference;
        /// <summary>
        /// Set in GenerateHTML. Handle_Navigating lets a load of this URL pass through, and it is
        /// appended to the shared text.
        /// </summary>
        string Url;

        string HtmlString;

        /// <summary>
        /// Optional; when set, its list is reloaded after a favorite toggle so it matches the
        /// database.
        /// </summary>
        FavoritesPage FavPage { get; set; }

        string _fontSizeText;
        /// <summary>
        /// Raises a change notification for the binding. Its text comes from Globals.TextSizeArray
        /// at the saved size index.
        /// </summary>
        public string FontSizeText
        {
            get
            {
                return _fontSizeText;
            }
            set
            {
                _fontSizeText = value;
                OnPropertyChanged("FontSizeText");
            }
        }

        /// <summary>
        /// Android-only guards. They are set when an image or PDF opens and cleared in OnAppearing,
        /// so each link opens once per appearance.
        /// </summary>
        bool IsImagePageAndroidOpen, IsDocumentAndroidOpen;

        /// <summary>
        /// GenerateHTML is async void, so the download keeps running after the constructor returns.
        /// SetFavoriteIcon and the tracking call do not wait for it.
        /// </summary>
        public ReferencePage(ReferenceOpenedFrom openedFrom, Reference reference, FavoritesPage favPage = null)
        {
            InitializeComponent();
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            // Allows mixed HTTP and HTTPS content in the Android web view.
            webView.On<Xamarin.Forms.PlatformConfiguration.Android>().SetMixedContentMode(MixedContentHandling.AlwaysAllow);
            BindingContext = this;
            CurrentReferenceOpenedFrom = openedFrom;
            CurrentReference = reference;
            FavPage = favPage;
            Title = CurrentReference.NewsTitle;
            FontSizeText = Globals.TextSizeArray[Settings.ReferenceTextSize];

            GenerateHTML();
            SetFavoriteIcon();

            DependencyService.Get<ITracker>().TrackPage(AppResources.track_reference);
        }

        /// <summary>
        /// Maps the page the article was opened from to a menu index: Start 0, News 1, Search 2,
        /// Favorites 3. These match the entry order in MyNavigationPage. Resetting the flags lets
        /// an image or PDF open again after returning from it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.Android)
            {
                if (CurrentReferenceOpenedFrom == ReferenceOpenedFrom.Start)
                {
                    MainPage.SetItem(0, null);
                }
                if (CurrentReferenceOpenedFrom == ReferenceOpenedFrom.News)
                {
                    MainPage.SetItem(1, null);
                }
                if (CurrentReferenceOpenedFrom == ReferenceOpenedFrom.Search)
                {
                    MainPage.SetItem(2, null);
                }
                if (CurrentReferenceOpenedFrom == ReferenceOpenedFrom.Favorites)
                {
                    MainPage.SetItem(3, null);
                }

                IsImagePageAndroidOpen = false;
                IsDocumentAndroidOpen = false;
            }
        }

        /// <summary>
        /// The request times out after 15 seconds. The old marker is checked first, so a page
        /// containing both markers is treated as old. Any failure, including the timeout, hides the
        /// indicator, shows an alert and pops this page.
        /// </summary>
        async void GenerateHTML()
        {
            try
            {
                Url = String.Format(AppResources.url_reference, CurrentReference.Language, CurrentReference.LinkFilename);
                var client = new HttpClient { Timeout = new TimeSpan(0, 0, 15) };
                var content = await client.GetStringAsync(Url);

                HtmlString = content;

                //Old references do not have the css so we need to set it individially
                if (HtmlString.Contains(Globals.CssOld))
                {
                    CurrentReferenceType = ReferenceType.Old;
                    HtmlString = HtmlString.Replace(Globals.CssOld, Globals.CssNamesOld[Settings.ReferenceTextSize]);
                }
                else if (HtmlString.Contains(Globals.CssNew))
                {
                    CurrentReferenceType = ReferenceType.New;
                    HtmlString = HtmlString.Replace(Globals.CssNew, Globals.CssNamesNew[Settings.ReferenceTextSize]);
                }

                setHtml();
            }
            catch (Exception)
            {
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                await DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);
                await Navigation.PopAsync(true);
            }
        }

        /// <summary>
        /// Wraps the edited HTML in an HtmlWebViewSource. Only Android gets a BaseUrl.
        /// </summary>
        private void setHtml()
        {
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            htmlSource.Html = HtmlString;

            //Needed to display pictures in Imagery-Articles
            if (Device.RuntimePlatform == Device.Android)
            {
                htmlSource.BaseUrl = Globals.BaseUrl;
            }

            webView.Source = htmlSource;
        }


        /// <summary>
        /// Every navigation request from the web view passes through here. A load of the article
        /// URL or the base URL is allowed through, which lets the article itself load. The file
        /// extension is compared in upper case, so "/pics/photo.Jpg" counts as ".JPG" and opens as
        /// an image. Links with other schemes are not cancelled, so the web view follows them. An
        /// exception, such as an unparsable URL, shows an error and cancels the request.
        /// </summary>
        void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                if (e.Url.Equals(Url) || e.Url.Equals(Globals.BaseUrl))
                {
                    return;
                }
                Uri url = new Uri(e.Url);
                if (Path.GetExtension(url.AbsolutePath).ToUpper().Equals(".JPG") || Path.GetExtension(url.AbsolutePath).ToUpper().Equals(".JPEG") || Path.GetExtension(url.AbsolutePath).ToUpper().Equals(".PNG") || Path.GetExtension(url.AbsolutePath).ToUpper().Equals(".BMP"))
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        Navigation.PushModalAsync(new ImagePageiOS(url));
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        if (!IsImagePageAndroidOpen)
                        { //Needed because event will fire two times on Android
                            IsImagePageAndroidOpen = true;
                            Navigation.PushModalAsync(new ImagePageAndroid(url));
                        }
                    }
                    e.Cancel = true;
                    return;
                }
                else if (Path.GetExtension(url.AbsolutePath).ToUpper().Equals(".PDF"))
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        DependencyService.Get<IOpenDocument>().OpenPDF(url, AppResources.loading);
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        if (!IsDocumentAndroidOpen)
                        { //Needed because event will fire two times on Android
                            IsDocumentAndroidOpen = true;
                            DependencyService.Get<IOpenDocument>().OpenPDF(url, AppResources.loading);
                        }
                    }
                    e.Cancel = true;
                    return;
                }
                else if (url.Scheme.Equals("http") || url.Scheme.Equals("https"))
                {
                    // Web links open outside the app, and the web view stays on the article.
                    Device.OpenUri(url);
                    e.Cancel = true;
                }
                else if (url.Scheme.Equals("mailto"))
                {
                    string email = "";
                    string title = "";
                    // For "mailto:ADDR?subject=Hi", the text is split at '?': the address is
                    // "ADDR" and the title "Hi". Without '?', the article title is used as the
                    // subject.
                    string emailURL = url.ToString().Replace("mailto:", null);
                    //URLs in old References contain extra info
                    if (emailURL.Contains("?"))
                    {
                        var stringArray = emailURL.Split('?');
                        email = stringArray[0];
                        title = stringArray[1].Replace("subject=", null);
                    }
                    else
                    {
                        email = emailURL;
                        title = CurrentReference.NewsTitle;
                    }
                    // When SendMail returns false, an alert is shown; the request is cancelled
                    // either way.
                    if (!DependencyService.Get<IMailComposer>().SendMail(email, title))
                    {
                        DisplayAlert(AppResources.note, AppResources.error_mail, AppResources.ok);
                    }
                    e.Cancel = true;
                }
            }
            catch (Exception)
            {
                DisplayAlert(AppResources.error, AppResources.error_url, AppResources.ok);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Hides the loading indicator once the web view finishes a navigation.
        /// </summary>
        void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }

        /// <summary>
        /// Toggles the favorite: deletes it if stored, otherwise inserts a new Favorite built from
        /// the reference. It then refreshes the opening favorites list, if any, and the icon.
        /// </summary>
        void Handle_Favorite_Clicked(object sender, EventArgs e)
        {
            if (App.Database.IsReferenceFavorite(CurrentReference))
            {
                App.Database.DeleteFavoriteItem(CurrentReference);
            }
            else
            {
                var newFav = new Favorite(CurrentReference);
                App.Database.InsertFavoriteItem(newFav);
            }
            if (FavPage != null)
                FavPage.ReloadListView(true);
            SetFavoriteIcon();
        }

        /// <summary>
        /// Picks the icon from the database state, so it also stays right when another page changed
        /// the favorite.
        /// </summary>
        void SetFavoriteIcon()
        {
            favoriteToolBarItem.Icon = App.Database.IsReferenceFavorite(CurrentReference) ? "icon_favorite" : "menu_favorites";
        }

        /// <summary>
        /// The shared text is the title, an empty line, then the article URL. iOS uses the platform
        /// share service; Android uses the Share plugin with a localized chooser title.
        /// </summary>
        void Handle_Share_Clicked(object sender, EventArgs e)
        {
            var text = CurrentReference.NewsTitle + Environment.NewLine + Environment.NewLine + Url;
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IShare>().OpenShare(text, true);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                var shareMessage = new Plugin.Share.Abstractions.ShareMessage
                {
                    Text = text,
                };
                var shareOptions = new Plugin.Share.Abstractions.ShareOptions
                {
                    ChooserTitle = AppResources.share
                };
                Plugin.Share.CrossShare.Current.Share(shareMessage, shareOptions);
            }
        }
    }
}
