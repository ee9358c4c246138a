/*
 * Runs MyDownloader's news, search, filter and video loaders against the web service that AppHost
 * starts on localhost:5080. Each test checks what a loader returns and what it leaves in
 * App.Database. The constructor makes a fresh install, creates a Phone and initialises
 * Xamarin.Forms, clears the static video page token, and starts the service unless it is already
 * running. Every loader runs through Run on a pool thread while the test blocks on the result. The
 * expected counts come from the data the service holds: 23 English articles, 19 English hits for
 * "pump", and 13 videos.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IndustryReferences;
using Plugin.Connectivity;
using Xunit;

namespace Tests
{
    public class DownloaderTests
    {
        public DownloaderTests()
        {
            AppHost.FreshInstall();
            new Phone.Phone();
            Xamarin.Forms.Forms.Init(null, null);
            // The token is static and FreshInstall leaves it alone. A token left over from an
            // earlier test would make the first load continue from a later page.
            Globals.VideoNextPageToken = null;
            AppHost.StartService();
        }

        /// <summary>Runs a loader off the phone's loop, so its continuations need no pumping.</summary>
        static T Run<T>(Func<Task<T>> load)
        {
            // Result rethrows a loader's exception wrapped in an AggregateException, so a throwing
            // loader fails the test there.
            return Task.Run(load).Result;
        }

        static Search NewSearch(string text, params string[] keys)
        {
            // Every search here is English only, with each key becoming one filter.
            return DatabaseTests.NewSearch(text, InsertSearchType.Search, new[] { "en" }, keys);
        }

        [Fact]
        public void LoadNewsStoresEveryArticleAndPrunesOnlyAfterAFullLoad()
        {
            App.Database.InsertNewsItem(DatabaseTests.Article("stale", "en", 0));
            // Both articles are dated today. "german" checks that pruning stays inside one
            // language.
            App.Database.InsertNewsItem(DatabaseTests.Article("german", "de", 0));

            // A load with false adds only 1001 to 1003 here and deletes nothing. "stale", dated
            // today, therefore stays first in the newest-first list.
            Assert.True(Run(() => MyDownloader.LoadNews("en", false)));
            Assert.Equal("stale,1001,1002,1003", string.Join(",", App.Database.GetAllNewsItems().Select(news => news.ArticleID)));

            // 22 of the 23 English articles are within the 180 days the app asks for.
            Assert.True(Run(() => MyDownloader.LoadNews("en", true)));
            // The full load has dropped "stale", which was not in the response, and kept the
            // German article.
            Assert.Equal(22, App.Database.GetAllNewsItems().Count());
            Assert.Null(App.Database.GetNewsItem("stale"));
            Assert.NotNull(App.Database.GetNewsItem("german"));
        }

        [Fact]
        public void LoadSearchSendsEveryFilterAndTheTextAndReturnsOnePage()
        {
            var english = new LanguageItem("en");
            // LoadSearch writes the total hit count into the LanguageItem it is given and returns
            // one page. The page size is SearchLengthArray[SearchLength].
            var page = Run(() => MyDownloader.LoadSearch(1, NewSearch("pump"), english));
            Assert.Equal(19, english.TotalCount);
            Assert.Equal(Globals.SearchLengthArray[Settings.SearchLength], page.Count);
            Assert.Equal("1001", page[0].ArticleID);
            // Page 2 holds the 4 hits that remain of the 19.
            Assert.Equal(4, Run(() => MyDownloader.LoadSearch(2, NewSearch("pump"), english)).Count);

            // key_1 and key_2 have 14 English articles in common; 11 of them mention pumps.
            page = Run(() => MyDownloader.LoadSearch(1, NewSearch("pump", "key_1", "key_2"), english));
            // The filters narrow the total to 11, which all fit on the first page.
            Assert.Equal(11, english.TotalCount);
            Assert.Equal(11, page.Count);
        }

        [Fact]
        public void LoadFilterTakesOneSeveralOrNoChildren()
        {
            var list = new ObservableCollection<FilterItem>();
            // An empty key asks for the top level, which fills the list with three entries. The
            // first one has children, and its count is 21.
            Assert.Equal(ResultType.Ok, Run(() => MyDownloader.LoadFilter(new FilterItem("", ""), list)));
            Assert.Equal("key_1,key_2,key_3", string.Join(",", list.Select(filter => filter.Key)));
            Assert.Equal("Industries", list[0].Name);
            Assert.True(list[0].HasSubkey);
            Assert.Equal(21, list[0].Count);

            // Loading key_3 brings its single child key_31, which lands at index 3 right after
            // key_3. key_31 has no children of its own.
            Assert.Equal(ResultType.Ok, Run(() => MyDownloader.LoadFilter(list[2], list)));
            Assert.Equal("key_31", list[3].Key);
            Assert.False(list[3].HasSubkey);
            Assert.Equal(4, list[3].Count);

            // A leaf reports NoFilter and leaves the list at 4 entries.
            Assert.Equal(ResultType.NoFilter, Run(() => MyDownloader.LoadFilter(list[3], list)));
            Assert.Equal(4, list.Count);
        }

        [Fact]
        public void LoadVideosPagesOnAndReplacesOnlyOnAFirstLoad()
        {
            App.Database.InsertVideoItems(new[] { new Video { VideoID = "old", Position = 0 } }.ToList());

            // A first load replaces every stored video with page one (positions 0 to 9), and "old"
            // is gone. It also stores the total of 13.
            Assert.True(Run(() => MyDownloader.LoadVideos(true)));
            Assert.Equal(13, Settings.VideoTotalResults);
            Assert.Equal(Enumerable.Range(0, 10), App.Database.GetAllVideoItems().Select(video => video.Position));
            Assert.DoesNotContain(App.Database.GetAllVideoItems(), video => video.VideoID == "old");

            // A follow-up load appends the next page, continuing the positions at 10 to 12.
            Assert.True(Run(() => MyDownloader.LoadVideos(false)));
            Assert.Equal(Enumerable.Range(0, 13), App.Database.GetAllVideoItems().Select(video => video.Position));

            Assert.True(Run(() => MyDownloader.LoadVideos(true)));
            // Another first load resets the store to a single page of 10.
            Assert.Equal(10, App.Database.GetAllVideoItems().Count());
        }

        [Fact]
        public void FailedRequestsGiveFailureValuesAndLoseNothing()
        {
            // Fills the store first, so AssertLoadersFail can show that failing loads remove
            // nothing: 22 articles and 10 videos stay.
            Assert.True(Run(() => MyDownloader.LoadNews("en", true)));
            Assert.True(Run(() => MyDownloader.LoadVideos(true)));

            // The requests fail on a stopped service...
            AppHost.StopService();
            try
            {
                AssertLoadersFail();
            }
            finally
            {
                // Restarted in finally, so a failed assertion does not leave later tests without
                // the service.
                AppHost.StartService();
            }

            // ...and are not sent at all without a network.
            CrossConnectivity.Current.NetworkSwitchOn = false;
            try
            {
                AssertLoadersFail();
            }
            finally
            {
                CrossConnectivity.Current.NetworkSwitchOn = true;
            }
        }

        static void AssertLoadersFail()
        {
            var filters = new ObservableCollection<FilterItem>();
            // Each loader has its own failure value: false for news and videos, null for search,
            // and ResultType.Error for filters.
            Assert.False(Run(() => MyDownloader.LoadNews("en", true)));
            Assert.Null(Run(() => MyDownloader.LoadSearch(1, NewSearch("pump"), new LanguageItem("en"))));
            Assert.Equal(ResultType.Error, Run(() => MyDownloader.LoadFilter(new FilterItem("", ""), filters)));
            Assert.False(Run(() => MyDownloader.LoadVideos(true)));
            Assert.False(Run(() => MyDownloader.LoadVideos(false)));
            Assert.Empty(filters);
            Assert.Equal(22, App.Database.GetAllNewsItems().Count());
            Assert.Equal(10, App.Database.GetAllVideoItems().Count());
        }
    }
}
