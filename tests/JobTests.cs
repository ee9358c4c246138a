/*
 * Drives the whole app through Phone with text commands such as tap, back, menu, answer, link,
 * rotate and offline. Each test asserts on the returned screen text, which shows page titles, list
 * rows, toolbars, alerts and anything handed to another app. Started gives a running service, a
 * fresh install and an answered tracking note. Act calls App.HandleAction on the phone's loop.
 * WatchList and LastRowAppearsTwice reach into the shown Xamarin.Forms page on that same loop to
 * watch list updates and to mimic scrolling. Counts such as 22 news and 13 videos match the loader
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IndustryReferences;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 1-4, 7, 8 and 12 driven through the phone, and the branches they rest on.</summary>
    public class JobTests
    {
        /// <summary>A fresh install started with the web service up and the tracking note answered No.</summary>
        public static Phone.Phone Started(params string[] extras)
        {
            // StartService returns at once while the process is still running, so calling it in
            // every test only starts the service the first time.
            AppHost.StartService();
            var phone = AppHost.StartPhone(out _, extras);
            // Answering the tracking note keeps it off later screens. Job01 shows that it comes
            // back on every start until it is answered.
            phone.Send("answer No");
            return phone;
        }

        /// <summary>Runs an app action on the phone's main thread and returns the settled screen.</summary>
        public static string Act(Phone.Phone phone, DoAction action, string value = null)
        {
            // Runs the action inside the loop so any page change happens on the main thread. The
            // empty command that follows only collects the screen.
            phone.Loop.Run(() => ((App)Xamarin.Forms.Application.Current).HandleAction(action, value));
            return phone.Send("");
        }

        /// <summary>The list rows on the screen (menu closed).</summary>
        public static string[] Rows(string screen)
        {
            // Rows are the lines indented by two spaces. A "> " marks the selected row, as the
            // menu assertions show for the current page.
            return screen.Split('\n').Where(line => line.StartsWith("  - ") || line.StartsWith("  > ")).ToArray();
        }

        /// <summary>The page shown in the menu's detail (a carousel's current page).</summary>
        static Page Shown()
        {
            // Assumes the detail is a NavigationPage; any other detail type would throw here.
            var page = ((NavigationPage)App.Main.Detail).CurrentPage;
            return page is CarouselPage carousel ? carousel.CurrentPage : page;
        }

        /// <summary>For each later change of the shown page's bound list: whether it came on the phone's main thread.</summary>
        public static List<bool> WatchList(Phone.Phone phone, string property)
        {
            // Filled by whichever thread raises PropertyChanged, hence the lock. Tests read it
            // only after later commands have run.
            var onMainThread = new List<bool>();
            // Attached on the loop, because the page belongs to the main thread. The handler is
            // not removed in this code.
            phone.Loop.Run(() => Shown().PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == property)
                    lock (onMainThread)
                        onMainThread.Add(Thread.CurrentThread == phone.Loop.Thread);
            });
            return onMainThread;
        }

        /// <summary>The shown list's last row comes into view twice before the next page has arrived.</summary>
        public static string LastRowAppearsTwice(Phone.Phone phone)
        {
            phone.Loop.Run(() =>
            {
                var list = Shown().FindByName<ListView>("listView");
                var last = list.TemplatedItems.Last();
                // Sends the last cell's appearing event twice without letting the loop run in
                // between. Job08 then expects exactly one more page (13 rows) and no alert.
                list.SendCellAppearing(last);
                list.SendCellAppearing(last);
            });
            return phone.Send("");
        }

        static void InOrder(string screen, params string[] texts)
        {
            // Ordinal IndexOf finds the first occurrence of each text, and -1 means the text is
            // missing. The positions must already be in ascending order.
            var positions = texts.Select(text => screen.IndexOf(text, StringComparison.Ordinal)).ToArray();
            Assert.DoesNotContain(-1, positions);
            Assert.Equal(positions.OrderBy(p => p), positions);
        }

        [Fact]
        public void Job01_StartShowsNewestNewsAndVideosAndAsksTheTrackingNoteUntilAnswered()
        {
            AppHost.StartService();
            var phone = AppHost.StartPhone(out var screen);
            Assert.Contains("=== Start ===", screen);
            // The start page lists the two newest news titles and then the two newest videos. The
            // older titles checked below are absent.
            InOrder(screen, "Smart pump control cuts energy use", "Variable speed drives for irrigation pumps", "Inside a modern pump station", "How speed control saves energy");
            Assert.DoesNotContain("Dairy upgrades", screen);
            Assert.DoesNotContain("Hygienic pumps in a dairy", screen);
            Assert.Contains("alert: Note: May the app send anonymous usage data", screen);

            phone.Send("quit");
            // Quitting without answering and restarting on the same data folder brings the note
            // back.
            phone = AppHost.StartAgain(out screen);
            Assert.Contains("alert: Note: May the app send anonymous usage data", screen);
            // Answering No closes the note and stores TrackingDisabled, so the third start below
            // shows no alert.
            Assert.DoesNotContain("alert:", phone.Send("answer No"));
            Assert.True(Settings.TrackingDisabled);

            phone.Send("quit");
            AppHost.StartAgain(out screen);
            Assert.Contains("=== Start ===", screen);
            Assert.DoesNotContain("alert:", screen);
        }

        [Fact]
        public void StartWithTheServiceDownShowsPlaceholdersAndTheConnectionAlert()
        {
            AppHost.StopService();
            try
            {
                var phone = AppHost.StartPhone(out var screen);
                // With the service stopped, the connection alert comes before the tracking note.
                // The two answers below close them in that order.
                Assert.Contains("alert: Note: No connection to the server.", screen);
                screen = phone.Send("answer OK", "answer No");
                Assert.Contains("=== Start ===", screen);
                Assert.DoesNotContain("alert:", screen);
                // Empty placeholders take the place of the news and video lists, and no loading
                // text is left behind.
                Assert.Contains("No news available.", screen);
                Assert.Contains("No videos available.", screen);
                Assert.DoesNotContain("(loading...)", screen);
            }
            finally
            {
                AppHost.StartService();
            }
        }

        [Fact]
        public void Job02_MenuAndStartPageOpenPagesAndTheSelectionFollowsThePage()
        {
            var phone = Started();
            var screen = phone.Send("menu");
            Assert.Contains("> [image menu_start] | Start", screen);
            // The News entry carries the unread count, 22 on a fresh install.
            Assert.Contains("- [image menu_news] | News | 22", screen);
            foreach (var entry in new[] { "Search", "Favorites", "Videos", "Settings", "Imprint" })
                Assert.Contains("| " + entry, screen);
            screen = phone.Send("tap Start");
            Assert.DoesNotContain("[menu]", screen);
            Assert.Contains("=== Start ===", screen);

            Assert.Contains("=== Videos (13) ===", phone.Send("menu", "tap Videos"));
            // After Settings and back, Videos is the page shown, and the reopened menu selects
            // Videos instead of Settings.
            Assert.Contains("> [image menu_videos] | Videos", phone.Send("menu", "tap Settings", "back", "menu"));
            Assert.Contains("=== Start ===", phone.Send("tap Start"));

            // The start page's buttons open News, Videos, Search and Favorites, and back returns
            // to the start page each time.
            Assert.Contains("=== News ===", phone.Send("tap All news"));
            Assert.Contains("=== Videos (13) ===", phone.Send("back", "tap All videos"));
            Assert.Contains("=== Search ===", phone.Send("back", "tap Search"));
            Assert.Contains("=== Favorites ===", phone.Send("back", "tap Favorites"));
            Assert.Contains("> [image menu_start] | Start", phone.Send("back", "menu"));
            Assert.Contains("=== Smart pump control cuts energy use in a city water plant ===", phone.Send("menu", "tap Smart pump control"));
            screen = phone.Send("back", "tap How speed control saves energy");
            // Tapping a video on the start page leaves the app with a VIEW intent for its watch
            // URL.
            Assert.Contains("[opens another app] action=android.intent.action.VIEW data=https://www.youtube.com/watch?v=refvideo002", screen);

            // After rotating, the start page keeps the All news button but no longer shows the
            // Search and Favorites buttons.
            screen = phone.Send("rotate");
            Assert.Contains("[button All news]", screen);
            Assert.DoesNotContain("[button Search]", screen);
            Assert.DoesNotContain("[button Favorites]", screen);
        }

        [Fact]
        public void Job03_NewsListNewestFirstMarksReadRefreshesAndMarksAllRead()
        {
            var phone = Started();
            var screen = phone.Send("tap All news");
            Assert.Equal(22, Rows(screen).Length);
            Assert.All(Rows(screen), row => Assert.Contains("| New |", row));
            // The rows run newest first. The list holds no archive entries and no German articles.
            InOrder(screen, "Smart pump control", "Variable speed drives", "Dairy upgrades", "Energy audit at a paper mill");
            Assert.DoesNotContain("Archive:", screen);
            Assert.DoesNotContain("Pumpwerk", screen);

            Assert.Contains("=== Dairy upgrades its cleaning pumps ===", phone.Send("tap Dairy upgrades"));
            screen = phone.Send("back");
            Assert.Contains("| Dairy upgrades its cleaning pumps |", screen);
            // Opening an article marks it read, so its row loses the New marker and the menu count
            // drops to 21.
            Assert.DoesNotContain("New | Dairy upgrades", screen);
            Assert.Contains("| News | 21", phone.Send("menu"));

            // The watch starts before the refresh, so only changes caused by the refresh are
            // recorded. Each one must have come on the main thread.
            var changes = WatchList(phone, "NewsList");
            screen = phone.Send("menu", "refresh");
            Assert.Equal(22, Rows(screen).Length);
            Assert.NotEmpty(changes);
            Assert.All(changes, Assert.True);
            Assert.Contains("alert: Mark all as read: Mark all news as read? [Yes] [No]", phone.Send("tap icon_checkbox_on"));
            // Answering No changes nothing, and 21 rows stay New.
            Assert.Equal(21, phone.Send("answer No").Split('\n').Count(line => line.Contains("| New |")));
            screen = phone.Send("tap icon_checkbox_on", "answer Yes");
            Assert.DoesNotContain("| New |", screen);
            // After Yes every row is read, the toolbar is gone, and the menu entry ends right
            // after "News" with no count.
            Assert.DoesNotContain("toolbar:", screen);
            Assert.Contains("> [image menu_news] | News\n", phone.Send("menu"));
        }

        [Fact]
        public void Job04_ArticleTogglesFavoriteSharesAndFollowsItsLinks()
        {
            var phone = Started();
            var screen = phone.Send("tap All news", "tap Dairy upgrades");
            // The Favorite item's icon switches between menu_favorites and icon_favorite on each
            // tap.
            Assert.Contains("toolbar: [Favorite: menu_favorites] [Share: icon_share]", screen);
            Assert.Contains("[web] Dairy upgrades its cleaning pumps", screen);
            Assert.Contains("link: http://localhost:5080/css/style_kf_default.css", screen);
            Assert.Contains("[Favorite: icon_favorite]", phone.Send("tap Favorite"));
            Assert.Contains("[Favorite: menu_favorites]", phone.Send("tap Favorite"));

            screen = phone.Send("tap Share");
            // The share text carries the article's title and its web address.
            Assert.Contains("[share sheet: Share] Dairy upgrades its cleaning pumps", screen);
            Assert.Contains("http://localhost:5080/article/en/reference_1003.htm", screen);

            screen = phone.Send("link http://localhost:5080/media/picture_1003.jpg");
            // An image link opens an image page inside the app instead of the web view, and back
            // returns to the article.
            Assert.Contains("[image http://localhost:5080/media/picture_1003.jpg]", screen);
            Assert.DoesNotContain("[web]", screen);
            Assert.Contains("=== Dairy upgrades its cleaning pumps ===", phone.Send("back"));
            // A PDF link goes to another app with the PDF MIME type. Other web links open the
            // browser.
            Assert.Contains("[opens another app] action=android.intent.action.VIEW data=http://localhost:5080/media/reference_1003.pdf type=application/pdf",
                phone.Send("link http://localhost:5080/media/reference_1003.pdf"));
            Assert.Contains("[browser opens] http://www.example.com/references/1003", phone.Send("link http://www.example.com/references/1003"));
            // A mailto link opens a SENDTO intent whose subject is the article's title.
            Assert.Contains("[opens another app] action=android.intent.action.SENDTO data=mailto:references@example.com android.intent.extra.SUBJECT=Dairy upgrades its cleaning pumps",
                phone.Send("link mailto:references@example.com"));
        }

        [Fact]
        public void ArticleThatCannotBeLoadedAlertsAndCloses()
        {
            var phone = Started();
            phone.Send("tap All news");
            // The list is already on screen, so only the article request meets the stopped
            // service.
            AppHost.StopService();
            try
            {
                Assert.Contains("alert: Note: No connection to the server.", phone.Send("tap Dairy upgrades"));
                var screen = phone.Send("answer OK");
                // After OK the app returns to the News list instead of showing an empty article.
                Assert.Contains("=== News ===", screen);
                Assert.DoesNotContain("[web]", screen);
            }
            finally
            {
                AppHost.StartService();
            }
        }

        [Fact]
        public void OfflineArticleOpensTheShortPageWhoseImageOpensTheImagePage()
        {
            var phone = Started();
            // After "offline", tapping an article opens its short page built from stored data:
            // thumbnail, teaser text, no web view and no toolbar.
            phone.Send("tap All news", "offline");
            var screen = phone.Send("tap Brewery saves");
            Assert.Contains("=== Brewery saves water with new sequencing ===", screen);
            Assert.Contains("[image http://localhost:5080/media/thumb_1006.jpg] (tap)", screen);
            Assert.Contains("A brewery now starts each pump only when a tank needs it", screen);
            Assert.DoesNotContain("[web]", screen);
            Assert.DoesNotContain("toolbar:", screen);

            // The short page keeps its text after a rotation.
            screen = phone.Send("rotate");
            Assert.Contains("A brewery now starts each pump only when a tank needs it", screen);
            // Tapping the thumbnail opens the image page, and back returns to the short page.
            screen = phone.Send("tap thumb_1006");
            Assert.Contains("[image http://localhost:5080/media/thumb_1006.jpg]", screen);
            Assert.DoesNotContain("Brewery saves", screen);
            Assert.Contains("=== Brewery saves water with new sequencing ===", phone.Send("back"));
        }

        [Fact]
        public void Job07_FavoritesNewestFirstOpenAndDelete()
        {
            var phone = Started();
            Assert.Contains("No favorites yet.", phone.Send("menu", "tap Favorites"));
            // Brewery saves is marked as a favorite first and Dairy upgrades second.
            phone.Send("menu", "tap News", "tap Brewery saves", "tap Favorite", "back", "tap Dairy upgrades", "tap Favorite", "back");
            var screen = phone.Send("menu", "tap Favorites");
            Assert.Equal(2, Rows(screen).Length);
            // Dairy upgrades, the favorite added last, is listed first.
            InOrder(screen, "Dairy upgrades", "Brewery saves");
            Assert.DoesNotContain("No favorites yet.", screen);

            screen = phone.Send("tap Dairy upgrades");
            Assert.Contains("=== Dairy upgrades its cleaning pumps ===", screen);
            // An article opened from Favorites shows the Favorite icon already set.
            Assert.Contains("[Favorite: icon_favorite]", screen);
            screen = phone.Send("back");
            var changes = WatchList(phone, "FavoritesList");
            // The row's Delete context action removes it. The list change must arrive on the main
            // thread.
            screen = phone.Send("action Dairy Delete");
            Assert.DoesNotContain("Dairy upgrades", screen);
            Assert.NotEmpty(changes);
            Assert.All(changes, Assert.True);
            Assert.Contains("Brewery saves", screen);
            // Deleting the last favorite brings back the empty text.
            Assert.Contains("No favorites yet.", phone.Send("action Brewery Delete"));
        }

        [Fact]
        public void Job08_VideosLoadMoreRefreshOpenAndAlertOffline()
        {
            var phone = Started();
            var screen = phone.Send("tap All videos");
            Assert.Contains("=== Videos (13) ===", screen);
            // The first page shows 10 of the 13 videos, and one scroll loads the other 3.
            Assert.Equal(10, Rows(screen).Length);
            Assert.Contains("(more below)", screen);
            screen = phone.Send("scroll");
            Assert.Equal(13, Rows(screen).Length);
            Assert.Contains("An energy audit in a paper mill", screen);
            Assert.DoesNotContain("(more below)", screen);
            var changes = WatchList(phone, "VideoList");
            screen = phone.Send("refresh");
            // A refresh goes back to the first page of 10 rows, and its list changes must come on
            // the main thread.
            Assert.Equal(10, Rows(screen).Length);
            Assert.DoesNotContain("(refreshing...)", screen);
            Assert.NotEmpty(changes);
            Assert.All(changes, Assert.True);
            screen = LastRowAppearsTwice(phone);
            // The double appearing event adds the remaining 3 rows once, without an alert.
            Assert.Equal(13, Rows(screen).Length);
            Assert.DoesNotContain("alert:", screen);

            screen = phone.Send("tap Inside a modern pump station");
            Assert.Contains("[opens another app] action=android.intent.action.VIEW data=https://www.youtube.com/watch?v=refvideo001", screen);
            // While offline, tapping a video shows the connection alert instead of handing the
            // video to another app.
            screen = phone.Send("offline", "tap Inside a modern pump station");
            Assert.Contains("alert: Note: No connection to the server.", screen);
            Assert.DoesNotContain("[opens another app]", screen);
        }

        [Fact]
        public void Job12_NotificationOpensTheArticleFromTheServiceOrTheStoreAndAlertsWhenUnknown()
        {
            AppHost.StartService();
            // The article_id and from=notification extras start the app directly on article 1003.
            var phone = AppHost.StartPhone(out var screen, "article_id=1003", "from=notification");
            Assert.Contains("=== Dairy upgrades its cleaning pumps ===", screen);
            Assert.Contains("| Dairy upgrades its cleaning pumps |", phone.Send("answer No", "back"));

            // A new intent while the app is running opens article 1005. Back then shows it in the
            // list without the New marker.
            Assert.Contains("=== Pump station modernised during full operation ===", phone.Send("intent article_id=1005"));
            screen = phone.Send("back");
            Assert.Contains("| Pump station modernised during full operation |", screen);
            Assert.DoesNotContain("New | Pump station modernised", screen);

            // An article ID that cannot be loaded leaves the app on the News list with the
            // connection alert.
            screen = phone.Send("intent article_id=999999");
            Assert.Contains("=== News ===", screen);
            Assert.Contains("alert: Note: No connection to the server.", screen);
        }

        [Fact]
        public void Job12_AppActionsOpenTheirPages()
        {
            var phone = Started();
            Assert.Contains("=== News ===", Act(phone, DoAction.ShowNews));
            Assert.Contains("=== Favorites ===", Act(phone, DoAction.ShowFavorites));
            Assert.Contains("=== Videos (13) ===", Act(phone, DoAction.ShowVideos));
            // The menu selection follows a page opened by an action, here Videos.
            Assert.Contains("> [image menu_videos] | Videos", phone.Send("menu"));
            var screen = Act(phone, DoAction.SearchError);
            Assert.Contains("=== Search ===", screen);
            Assert.Contains("alert: Note: The link holds an invalid parameter.", screen);
            phone.Send("answer OK");

            Assert.Contains("=== New search ===", Act(phone, DoAction.ShowNewSearch));
            // SearchText runs a search at once. Its English count of 19 matches LoadSearch for
            // "pump".
            screen = Act(phone, DoAction.SearchText, "pump");
            Assert.Contains("=== Search results ===", screen);
            Assert.Contains("English (19)", screen);
            // SearchFilter takes a key and a title and shows the filtered count. Back lists the
            // search as a "Filter: Pumps" row.
            Assert.Contains("English (16)", Act(phone, DoAction.SearchFilter, "key=12&title=Pumps"));
            Assert.Contains("- Filter: Pumps | English", phone.Send("back"));
        }

        [Fact]
        public void BadSearchValuesShowTheParameterAlert()
        {
            var phone = Started();
            // Each of these four values is expected to be rejected with the parameter alert on the
            // Search page.
            foreach (var action in new[] { (DoAction.SearchText, " "), (DoAction.SearchFilter, "key=12"), (DoAction.SearchFilter, "title=x&key=1"), (DoAction.SearchFilter, "key=12&title") })
            {
                var screen = Act(phone, action.Item1, action.Item2);
                Assert.Contains("=== Search ===", screen);
                Assert.Contains("alert: Note: The link holds an invalid parameter.", screen);
                Assert.DoesNotContain("alert:", phone.Send("answer OK"));
            }
            // After all four rejections the Search page lists no rows.
            Assert.Empty(Rows(phone.Send("")));
        }
    }
}
