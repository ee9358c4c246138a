/*
 * Holds shared state and lookup data for the whole app: static events, style sheet names, option
 * arrays, theme colors and helper checks. Some arrays are read by index from stored settings, so
 * their order matters; for example, Reference.IsInTime picks an age from NewsAgeArray using
 * Settings.NewsAge. IsPortraitView both returns and stores the orientation. The list template
 * selectors read only the stored value, so a page has to call IsPortraitView before its list is
 * laid out.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Plugin.Connectivity;
using IndustryReferences.Resources;

namespace IndustryReferences
{
    public class Globals
    {
        public static int AppVersion = 311;

        public static EventHandler NewsLoaded;
        public static EventHandler VideosLoaded;
        public static EventHandler UpdateBadge;

        public static string CssNew = "style_kf_default.css";
        public static string CssOld = "style_default.css";

        /// <summary>
        /// Each set lists three sizes in small, default, big order.
        /// </summary>
        public static string[] CssNamesNew = new string[] {"style_kf_small.css", "style_kf_default.css", "style_kf_big.css"};
        public static string[] CssNamesOld = new string[] { "style_small.css", "style_default.css", "style_big.css" };

        public static string BaseUrl = "https://webservices.siemens.com/";
        public static bool isLoadingNews { get; set; }
        public static bool isLoadingVideos { get; set; }

        public const string News = "com.velnefen.siref.news";
        public const string NewSearch = "com.velnefen.siref.newsearch";
        public const string Favorites = "com.velnefen.siref.favorites";
        public const string Videos = "com.velnefen.siref.videos";

        public static string[] LanguageCodes = new string[] { "en", "de", "fr", "it", "es", "zh" };
        /// <summary>
        /// These labels line up by index with NewsAgeArray, so both arrays must keep the same
        /// length and order.
        /// </summary>
        public static string[] NewsAgeStringArray = new string[] { AppResources.news_age_30, AppResources.news_age_60, AppResources.news_age_120, AppResources.news_age_180 };
        /// <summary>
        /// Day counts. Settings.NewsAge indexes this array, and its default of 3 selects 180.
        /// </summary>
        public static int[] NewsAgeArray = new int[] { 30, 60, 120, 180 };

        public static int[] SearchLengthArray = new int[] { 15, 25, 50 };
        public static int[] VideoLengthArray = new int[] { 10, 20, 30 };
        public static string[] TextSizeArray = new string[] { AppResources.text_size_small, AppResources.text_size_medium, AppResources.text_size_large };

        /// <summary>
        /// Maps a page type to its menu position: all four search pages share 2, and both imprint
        /// pages share 6. Any other type returns -1, including a subclass, because the test is
        /// exact type equality.
        /// </summary>
        public static int IndexFromType(Type type)
        {
            if (type.Equals(typeof(StartPage)))
            {
                return 0;
            }
            else if (type.Equals(typeof(NewsPage)))
            {
                return 1;
            }
            else if (type.Equals(typeof(SearchPage)))
            {
                return 2;
            }
            else if (type.Equals(typeof(SearchSavedPage)))
            {
                return 2;
            }
            else if (type.Equals(typeof(SearchNewPage)))
            {
                return 2;
            }
            else if (type.Equals(typeof(SearchResultsCarouselPage)))
            {
                return 2;
            }
            else if (type.Equals(typeof(FavoritesPage)))
            {
                return 3;
            }
            else if (type.Equals(typeof(VideosListPage)))
            {
                return 4;
            }
            else if (type.Equals(typeof(SettingsPage)))
            {
                return 5;
            }
            else if (type.Equals(typeof(ImprintPage)))
            {
                return 6;
            }
            else if (type.Equals(typeof(ImprintWebPage)))
            {
                return 6;
            }
            return -1;
        }

        public static bool IsSmallLanguage
        {
            get
            {
                // True for the codes fr, it, es and zh; en and de return false.
                if (AppResources.language.Equals("fr") || AppResources.language.Equals("it") || AppResources.language.Equals("es") || AppResources.language.Equals("zh"))
                {
                    return true;
                }
                return false;
            }

        }
        /// <summary>
        /// Builds a new list on every read, with one LanguageItem per code in LanguageCodes order.
        /// Only the item matching the current UI language is marked selected; if none matches,
        /// nothing is selected.
        /// </summary>
        public static ObservableCollection<LanguageItem> InitialLanguageList
        {
            get
            {
                ObservableCollection<LanguageItem> languageList = new ObservableCollection<LanguageItem>();
                foreach (string code in Globals.LanguageCodes)
                {
                    LanguageItem item = new LanguageItem(code);
                    if (AppResources.language.Equals(code))
                    {
                        item.IsSelected = true;
                    }
                    languageList.Add(item);
                }
                return languageList;
            }
        }

        public static int NewSearchLanguageCount { get; set; }
        public static string VideoNextPageToken { get; set; }

        public static bool CurrentIsPortrait { get; set; }
		/// <summary>
		/// Tablets always count as landscape, and phones compare height to width. Other idioms
		/// count as landscape once they are wider than 400, so an 800 by 600 window is landscape
		/// while a 360 by 640 one is portrait.
		/// </summary>
		public static bool IsPortraitView(Page p)
		{
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                CurrentIsPortrait = false;
            }
            else if (Device.Idiom == TargetIdiom.Phone)
            {
                CurrentIsPortrait = p.Height > p.Width;
            }
            else
            {
                if (p.Width > 400)
                {
                    CurrentIsPortrait = false;
                }
                else
                {
                    CurrentIsPortrait = p.Height > p.Width;
                }
            }
            return CurrentIsPortrait;
		}

        public static bool IsConnected
        {
            get
            {
                // Read from the connectivity plugin on every access, with no stored copy.
                return CrossConnectivity.Current.IsConnected;
            }
        }

        public static readonly Color color_bar = Color.FromHex("#003750");
        public static readonly Color color_menu = Color.FromHex("#00557d");
        public static readonly Color color_subtitle = Color.FromHex("#003750");
        public static readonly Color color_button = Color.FromHex("#00557d");
        public static readonly Color color_indicator = Color.FromHex("#003750");
        public static readonly Color color_background = Color.FromHex("#ffffff");
        public static readonly Color color_separator = Color.FromHex("#003750");

        public static readonly Color color_brown = Color.FromHex("#877d6e");

        public static readonly Color color_active = Color.FromHex("#41aac8");
        public static readonly Color color_gray = Color.FromHex("#9bafbe");

        public static readonly Color color_black_alpha = Color.FromHex("#80000000");
        public static readonly Color color_white_alpha = Color.FromHex("#80ffffff");
        public static readonly Color color_transparent = Color.FromHex("#00ffffff");


    }
}
