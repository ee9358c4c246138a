/*
 * Tests the app's local database directly: search history and saved searches, stored news
 * articles, and the filters behind the news list and the menu badge. The constructor makes a fresh
 * install for every test, so App.Database opens over an empty folder and no rows carry over. The
 * db field, Insert and the other helpers all reach that same instance. NewSearch and Article build
 * inputs shaped like the app's own, and the loader tests reuse them. AppHost's assembly attribute
 * turns off parallel runs, which these tests depend on because App.Database, Settings and Globals
 * are static.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using IndustryReferences;
using Xunit;

namespace Tests
{
    public class DatabaseTests
    {
        readonly MyDatabase db;

        public DatabaseTests()
        {
            // FreshInstall has to run before App.Database is read. It points XDG_DATA_HOME at a
            // new empty temp folder and clears App's private static database field, so the read
            // below cannot return the previous test's instance.
            AppHost.FreshInstall();
            db = App.Database;
        }

        /// <summary>A search built the way the app builds it for a search or a save.</summary>
        internal static Search NewSearch(string text, InsertSearchType type, string[] codes, params string[] keys)
        {
            // Each filter key becomes both the key and the name of its FilterItem. The two flags
            // follow type: Search gives (true, false) and Save gives (false, true).
            return new Search(text, new ObservableCollection<LanguageItem>(codes.Select(code => new LanguageItem(code))),
                new ObservableCollection<FilterItem>(keys.Select(key => new FilterItem(key, key))),
                type == InsertSearchType.Search, type == InsertSearchType.Save);
        }

        static ResultType Insert(string text, InsertSearchType type, string[] codes, params string[] keys)
        {
            return App.Database.InsertSearchItem(NewSearch(text, type, codes, keys), type);
        }

        /// <summary>
        /// age counts days back from today. For example, age 40 gives today minus 40 days, written
        /// as dd.MM.yyyy in the invariant culture, and the age limits below are measured against
        /// this date.
        /// </summary>
        internal static News Article(string id, string language, int age, bool read = false)
        {
            return new News
            {
                ArticleID = id,
                Language = language,
                NewsTitle = "title " + id,
                OnlineDate = DateTime.Today.AddDays(-age).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
                IsRead = read
            };
        }

        /// <summary>
        /// Joins the IDs in list order, so a single string comparison checks both which articles
        /// are present and their order.
        /// </summary>
        static string Ids(IEnumerable<Reference> items)
        {
            return string.Join(",", items.Select(item => item.ArticleID));
        }

        [Fact]
        public void RepeatedSearchStaysOneRowWhoseFlagsAndDateChange()
        {
            Assert.Equal(ResultType.Ok, Insert("pump", InsertSearchType.Search, new[] { "en", "de" }, "key_12", "key_21"));
            var row = db.GetSearchHistoryItems().Single();
            // SearchDate is stored as a culture-formatted string. Moving it back to 2020 lets the
            // later save be seen to refresh the date.
            row.SearchDate = new DateTime(2020, 1, 1).ToString(new CultureInfo("de-DE"));
            db.UpdateSearchItem(row);

            // The same text with languages and keys in the other order counts as the same search.
            // The save reuses the history row (same ID), sets both flags and moves Date forward.
            Assert.Equal(ResultType.Ok, Insert("pump", InsertSearchType.Save, new[] { "de", "en" }, "key_21", "key_12"));
            row = db.GetSearchSavedItems().Single();
            Assert.Equal(row.ID, db.GetSearchHistoryItems().Single().ID);
            Assert.True(row.IsHistory && row.IsSaved);
            Assert.True(row.Date > new DateTime(2020, 1, 1));
            Assert.Equal(new[] { "de", "en" }, row.LanguageList.Select(language => language.Code).OrderBy(code => code));

            // Saving the identical search again reports AlreadySaved. Swapping key_21 for key_22
            // makes a different search and a second saved row.
            Assert.Equal(ResultType.AlreadySaved, Insert("pump", InsertSearchType.Save, new[] { "en", "de" }, "key_12", "key_21"));
            Assert.Equal(ResultType.Ok, Insert("pump", InsertSearchType.Save, new[] { "en", "de" }, "key_12", "key_22"));
            Assert.Equal(2, db.GetSearchSavedItems().Count());
        }

        [Fact]
        public void DeletingFromOneListKeepsASearchStillInTheOther()
        {
            var en = new[] { "en" };
            foreach (var text in new[] { "history first", "saved first" })
            {
                // Each text ends up in both lists on a single row.
                Insert(text, InsertSearchType.Search, en);
                Insert(text, InsertSearchType.Save, en);
            }

            // Deleting from one list clears only that list's flag, so each row stays visible in
            // the other list.
            db.DeleteSearchHistoryItem(db.GetSearchHistoryItems().Single(search => search.Fulltext == "history first"));
            db.DeleteSearchSavedItem(db.GetSearchSavedItems().Single(search => search.Fulltext == "saved first"));
            Assert.Equal("saved first", db.GetSearchHistoryItems().Single().Fulltext);
            Assert.Equal("history first", db.GetSearchSavedItems().Single().Fulltext);

            // Now each is in one list only, so deleting it there removes the row.
            db.DeleteSearchHistoryItem(db.GetSearchHistoryItems().Single());
            db.DeleteSearchSavedItem(db.GetSearchSavedItems().Single());
            Assert.Empty(db.GetSearchHistoryItems());
            Assert.Empty(db.GetSearchSavedItems());
            // With both flags cleared the row is gone, so no equal search is found for either
            // text.
            Assert.Null(db.GetEqualSearchItem(NewSearch("history first", InsertSearchType.Search, en)));
            Assert.Null(db.GetEqualSearchItem(NewSearch("saved first", InsertSearchType.Search, en)));
        }

        [Fact]
        public void StoringAnArticleAgainKeepsItsReadFlag()
        {
            db.InsertNewsItem(Article("1", "en", 1));
            var stored = db.GetNewsItem("1");
            stored.IsRead = true;
            db.UpdateReferenceItem(stored);

            var downloaded = Article("1", "en", 1);
            downloaded.NewsTitle = "new title";
            // The same ID is downloaded again with IsRead false and a new title.
            db.InsertNewsItem(downloaded);

            stored = db.GetNewsItem("1");
            // The stored copy takes the new content but keeps the read flag set earlier.
            Assert.True(stored.IsRead);
            Assert.Equal("new title", stored.NewsTitle);
        }

        [Fact]
        public void DeleteNewsItemsPrunesOnlyItsLanguageAndKeepsTheListed()
        {
            foreach (var news in new[] { Article("e1", "en", 1), Article("e2", "en", 2), Article("d1", "de", 1) })
                db.InsertNewsItem(news);

            // English articles missing from the list are deleted, other languages are not touched.
            // The kept entry is a separate object carrying the same ID, so the match is not by
            // reference.
            db.DeleteNewsItems("en", new List<News> { Article("e2", "en", 2) });

            Assert.Null(db.GetNewsItem("e1"));
            Assert.NotNull(db.GetNewsItem("e2"));
            Assert.NotNull(db.GetNewsItem("d1"));
        }

        [Fact]
        public void NewsListAndBadgeHonourLanguageReadHidingAndAge()
        {
            foreach (var news in new[] { Article("a40", "en", 40), Article("a1", "en", 1, read: true), Article("a100", "en", 100),
                Article("a5", "en", 5), Article("a200", "en", 200), Article("d2", "de", 2) })
                db.InsertNewsItem(news);

            // Only English articles appear, newest first, with read ones included. a200 is left
            // out while a100 stays, so the default age limit lies between 100 and 199 days.
            Assert.Equal("a1,a5,a40,a100", Ids(db.GetAllNewsItems()));
            Assert.Equal("a1,a5", Ids(db.GetNewsItems(2)));
            // The badge counts the unread articles in that window: a5, a40 and a100.
            Assert.Equal(3, db.GetBadgeCount());

            Settings.NewsReadHide = true;
            // Hiding read articles removes a1 from the list. The badge stays at 3 because a1 was
            // never counted.
            Assert.Equal("a5,a40,a100", Ids(db.GetAllNewsItems()));
            Assert.Equal(3, db.GetBadgeCount());

            Settings.NewsAge = 0;
            Assert.Equal(30, Globals.NewsAgeArray[Settings.NewsAge]);
            // Index 0 of NewsAgeArray means 30 days, which leaves only a5 in both the list and the
            // badge.
            Assert.Equal("a5", Ids(db.GetAllNewsItems()));
            Assert.Equal(1, db.GetBadgeCount());
        }
    }
}
