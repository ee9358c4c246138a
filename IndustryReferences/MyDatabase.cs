/*
 * Keeps the app's local SQLite store of news articles, favourites, videos and searches. Each
 * search's languages and filters sit in child tables keyed by the search ID. One connection is
 * opened in the constructor, and every other method does its work inside a static lock. Because
 * that lock is reentrant, methods such as InsertNewsItem and InsertSearchItem can call other
 * locked members. News reads filter by the current UI language and by read state, and search reads
 * filter by history or saved flags. Several getters return deferred sequences that read rows only
 * when enumerated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using IndustryReferences.Resources;

namespace IndustryReferences
{
    public class MyDatabase
    {
        /// <summary>
        /// The single connection to siref.db3, opened once and used by every method under the
        /// shared lock.
        /// </summary>
        private readonly SQLiteConnection database;
        /// <summary>
        /// Static, so all MyDatabase instances serialise on the same lock; C# locks are reentrant,
        /// so a locked method may call another locked method.
        /// </summary>
        private static readonly object locker = new object();

        public MyDatabase()
        {
            // The file sits in the local application data folder, and sqlite-net creates it when
            // it is absent.
            database = new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "siref.db3"));
            // CreateTable leaves an existing table in place, so this sequence can run on every
            // start.
            database.CreateTable<News>();
            database.CreateTable<Favorite>();
            database.CreateTable<Video>();
            database.CreateTable<Search>();
            database.CreateTable<LanguageItem>();
            database.CreateTable<FilterItem>();
        }

        #region > news-related methods

        public List<Reference> GetNewsItems(int count)
        {
            lock (locker)
            {
                // ToList reads the rows while the lock is held. For example, a count of 3 yields
                // the three newest in-time items that pass GetAllNewsItems' language and read
                // filters.
                return GetAllNewsItems().Take(count).ToList();
            }
        }

        public List<Video> GetVideoItems(int count)
        {
            lock (locker)
            {
                // Ascending Position, so a count of 5 returns the first five stored videos in
                // Position order.
                return database.Table<Video>().OrderBy(video => video.Position).Take(count).ToList();
            }
        }

        public IEnumerable<Reference> GetAllNewsItems()
        {
            lock (locker)
            {
                IEnumerable<News> list;
                // For a small language, articles in AppResources.language_en are included
                // alongside AppResources.language ones; otherwise only AppResources.language
                // matches.
                if (Globals.IsSmallLanguage)
                    list = database.Table<News>().Where(news => news.Language.Equals(AppResources.language) || news.Language.Equals(AppResources.language_en));
                else
                    list = database.Table<News>().Where(news => news.Language.Equals(AppResources.language));
                // With the hide-read setting on, read articles are dropped. Because list is typed
                // IEnumerable, this filter and the ones after it run in memory rather than in SQL.
                if (Settings.NewsReadHide)
                    list = list.Where(news => !news.IsRead);
                // The result is deferred: IsInTime and the newest-first date ordering are applied
                // when the caller enumerates it.
                return list.Where(news => news.IsInTime).OrderByDescending(news => news.Date);
            }
        }

        public int GetBadgeCount()
        {
            lock (locker)
            {
                IEnumerable<News> list;
                // Uses the same language rule as GetAllNewsItems, but counts only unread rows and
                // ignores the hide-read setting.
                if (Globals.IsSmallLanguage)
                    list = database.Table<News>().Where(news => (news.Language.Equals(AppResources.language) || news.Language.Equals(AppResources.language_en)) && news.IsRead == false);
                else
                    list = database.Table<News>().Where(news => news.Language.Equals(AppResources.language) && news.IsRead == false);
                // Count runs the query inside the lock, and IsInTime is evaluated in memory for
                // each row.
                return list.Where(news => news.IsInTime).Count();
            }
        }

        public Reference GetNewsItem(string id)
        {
            lock (locker)
            {
                try
                {
                    // Get throws when no row has this ArticleID, so the catch turns a missing
                    // article into null.
                    return database.Get<News>(news => news.ArticleID == id);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public int InsertNewsItem(Reference item)
        {
            lock (locker)
            {
                // Runs under the same reentrant lock; null means the article is new.
                var oldItem = GetNewsItem(item.ArticleID);
                if (oldItem == null)
                {
                    return database.Insert(item);
                }
                else
                {
                    // Keeps the stored read flag so that a refresh from the server does not mark
                    // an already read article as unread again.
                    item.IsRead = oldItem.IsRead;
                    return database.Update(item);
                }
            }
        }

        public int UpdateNewsReadAll()
        {
            lock (locker)
            {
                // Covers every language, not only the current one; the return value is the number
                // of rows updated.
                var list = database.Table<News>().Where(news => news.IsRead == false).ToList();
                foreach (var item in list)
                {
                    item.IsRead = true;
                }
                return database.UpdateAll(list);
            }
        }

        /// <summary>
        /// Removes stored articles of the given language that the latest full download no longer
        /// contains. For example, with A, B and C stored and B, C and D loaded, only A is deleted;
        /// D is added separately by InsertNewsItem.
        /// </summary>
        public void DeleteNewsItems(string language, List<News> loadedList)
        {
            lock (locker)
            {
                var list = database.Table<News>().Where(news => news.Language.Equals(language)).ToList();
                foreach (var item in list)
                {
                    if (!loadedList.Any(news => news.ArticleID == item.ArticleID))
                    {
                        database.Delete(item);
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites the row that has the same primary key with the item's current fields and
        /// returns the affected row count.
        /// </summary>
        public int UpdateReferenceItem(Reference item)
        {
            lock (locker)
            {
                return database.Update(item);
            }
        }

        #endregion

        #region > search-related methods

        /// <summary>
        /// Returns history entries newest first, each with its language and filter lists loaded
        /// from the child tables by search ID.
        /// </summary>
        public IEnumerable<Search> GetSearchHistoryItems()
        {
            lock (locker)
            {
                var list = database.Table<Search>().Where(search => search.IsHistory == true).ToList();
                list = list.OrderByDescending(search => search.Date).ToList();
                foreach (var item in list) {
                    item.LanguageList = new ObservableCollection<LanguageItem>(GetLanguageItems(item));
                    item.FilterList = new ObservableCollection<FilterItem>(GetFilterItems(item));
                }
                return list;
            }
        }

        /// <summary>
        /// Same as GetSearchHistoryItems but for saved searches; because the two flags are
        /// independent, one search can appear in both lists.
        /// </summary>
        public IEnumerable<Search> GetSearchSavedItems()
        {
            lock (locker)
            {
                var list = database.Table<Search>().Where(search => search.IsSaved == true).ToList();
                list = list.OrderByDescending(search => search.Date).ToList();
                foreach (var item in list)
                {
                    item.LanguageList = new ObservableCollection<LanguageItem>(GetLanguageItems(item));
                    item.FilterList = new ObservableCollection<FilterItem>(GetFilterItems(item));
                }
                return list;
            }
        }

        public IEnumerable<LanguageItem> GetLanguageItems(Search item)
        {
            lock (locker)
            {
                // Deferred query; the callers copy it into an ObservableCollection, and that copy
                // is what reads the rows.
                return database.Table<LanguageItem>().Where(language => language.SearchId == item.ID);
            }
        }

        public IEnumerable<FilterItem> GetFilterItems(Search item)
        {
            lock (locker)
            {
                return database.Table<FilterItem>().Where(filter => filter.SearchId == item.ID);
            }
        }

        /// <summary>
        /// Finds a stored search equal to item: same full text, same number of languages and
        /// filters, and every language code and filter key of item present in the candidate. For
        /// example, languages de, en with filter k1 match a row holding en, de and k1, but not one
        /// holding de, fr. Returns the first match with its lists loaded, or null.
        /// item.LanguageList and item.FilterList must be set.
        /// </summary>
        public Search GetEqualSearchItem(Search item)
        {
            lock (locker)
            {
                var searchItems = database.Table<Search>().Where(search => search.Fulltext.Equals(item.Fulltext)).ToList();
                // If no row has the same text there is no duplicate, and the child tables are
                // never read.
                if (searchItems.Count == 0)
                    return null;
                var oldLanguages = item.LanguageList.Select(language => language.Code).ToList();
                var oldFilters = item.FilterList.Select(filter => filter.Key).ToList();
                Search searchEqual = null;
                foreach (var searchItem in searchItems)
                {
                    searchItem.LanguageList = new ObservableCollection<LanguageItem>(GetLanguageItems(searchItem));
                    searchItem.FilterList = new ObservableCollection<FilterItem>(GetFilterItems(searchItem));
                    // Counts are compared first, so a candidate with extra languages or filters is
                    // rejected before the Except checks run.
                    if (searchItem.LanguageList.Count == item.LanguageList.Count && searchItem.FilterList.Count == item.FilterList.Count)
                    {
                        var newLanguages = searchItem.LanguageList.Select(language => language.Code).ToList();
                        if (oldLanguages.Except(newLanguages).ToList().Count == 0)
                        {
                            var newFilters = searchItem.FilterList.Select(filter => filter.Key).ToList();
                            if (oldFilters.Except(newFilters).ToList().Count == 0)
                            {
                                searchEqual = searchItem;
                                break;
                            }
                        }
                    }
                }
                return searchEqual;
            }
        }

        /// <summary>
        /// Adds a search to history or saved without creating duplicate rows. A new search is
        /// inserted with its child rows, and an existing equal one gets a fresh date plus the flag
        /// for insertType. Returns AlreadySaved when saving a search that is already saved, and
        /// Error for an unknown insertType or any exception.
        /// </summary>
        public ResultType InsertSearchItem(Search item, InsertSearchType insertType)
        {
            lock (locker)
            {
                try
                {
                    var searchEqual = GetEqualSearchItem(item);
                    if (searchEqual == null)
                    {
                        // no duplicate entry found
                        database.Insert(item);
                        // The child rows are written after the search row and point back to it
                        // through item.ID.
                        InsertLanguageItems(item);
                        InsertFilterItems(item);
                        return ResultType.Ok;
                    }
                    else
                    {
                        // duplicate entry found
                        searchEqual.UpdateDate(); // always update date
                        if (insertType == InsertSearchType.Search)
                        {
                            // insert into history
                            searchEqual.IsHistory = true;
                            database.Update(searchEqual);
                            return ResultType.Ok;
                        }
                        else if (insertType == InsertSearchType.Save)
                        {
                            // insert into saved
                            if (searchEqual.IsSaved)
                            {
                                // search already in saved
                                database.Update(searchEqual); // update date
                                // The refreshed date is stored, but the caller learns that nothing
                                // new was saved.
                                return ResultType.AlreadySaved;
                            }
                            else
                            {
                                searchEqual.IsSaved = true;
                                database.Update(searchEqual);
                                return ResultType.Ok;
                            }

                        }
                        else
                        {
                            // Neither type matched, so the refreshed date is not written.
                            return ResultType.Error;
                        }
                    }
                }
                catch (Exception)
                {
                    return ResultType.Error;
                }
            }
        }

        /// <summary>
        /// Writes one LanguageItem row per code in item.LanguageList, linked by item.ID, and
        /// returns the number inserted, which is zero for an empty list.
        /// </summary>
        public int InsertLanguageItems(Search item)
        {
            lock (locker)
            {
                var list = new List<LanguageItem>();
                foreach (var language in item.LanguageList)
                {
                    var currentLanguage = new LanguageItem(language.Code, item.ID);
                    list.Add(currentLanguage);
                }
                return database.InsertAll(list);
            }
        }

        /// <summary>
        /// Writes one FilterItem row per entry, copying its name and key and linking it by item.ID;
        /// returns the number inserted.
        /// </summary>
        public int InsertFilterItems(Search item)
        {
            lock (locker)
            {
                var list = new List<FilterItem>();
                foreach (var filter in item.FilterList)
                {
                    var currentFilter = new FilterItem(filter.Name, filter.Key, item.ID);
                    list.Add(currentFilter);
                }
                return database.InsertAll(list);
            }
        }

        public int UpdateSearchItem(Search item)
        {
            lock (locker)
            {
                return database.Update(item);
            }
        }

        /// <summary>
        /// A search that is also saved keeps its row when removed from history, with only the
        /// history flag cleared; otherwise the row is deleted.
        /// </summary>
        public int DeleteSearchHistoryItem(Search item)
        {
            lock (locker)
            {
                if (item.IsSaved)
                {
                    item.IsHistory = false;
                    return UpdateSearchItem(item);
                }
                return database.Delete(item);
            }
        }

        /// <summary>
        /// Mirror of DeleteSearchHistoryItem: a search still in history keeps its row and only
        /// loses the saved flag.
        /// </summary>
        public int DeleteSearchSavedItem(Search item)
        {
            lock (locker)
            {
                if (item.IsHistory)
                {
                    item.IsSaved = false;
                    return UpdateSearchItem(item);
                }
                return database.Delete(item);
            }
        }

        #endregion

        #region > favorites-related methods

        public IEnumerable<Reference> GetAllFavoriteItems()
        {
            lock (locker)
            {
                // Date is not a column, so the rows are read first and sorted in memory; newest
                // favourite first.
                return database.Table<Favorite>().ToList().OrderByDescending(favorite => favorite.Date);
            }
        }

        /// <summary>
        /// Get throws when no favourite has this ArticleID, so the catch maps that case, and any
        /// other failure, to false.
        /// </summary>
        public bool IsReferenceFavorite(Reference item)
        {
            lock (locker)
            {
                try
                {
                    if ((database.Get<Favorite>(favorite => favorite.ArticleID == item.ArticleID)) != null)
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public int InsertFavoriteItem(Reference item)
        {
            lock (locker)
            {
                return database.Insert(item);
            }
        }

        public int DeleteFavoriteItem(Reference item)
        {
            lock (locker)
            {
                // Deletes by primary key, so ArticleID acts as the key of the Favorite table; the
                // result is 0 when no row matched.
                return database.Delete<Favorite>(item.ArticleID);
            }
        }

        #endregion

        #region > video-related methods

        public IEnumerable<Video> GetAllVideoItems()
        {
            lock (locker)
            {
                // Deferred query in ascending Position order.
                return database.Table<Video>().OrderBy(video => video.Position);
            }
        }

        public int InsertVideoItems(List<Video> list)
        {
            lock (locker)
            {
                return database.InsertAll(list);
            }
        }

        public int DeleteVideoItems()
        {
            lock (locker)
            {
                // Empties the whole Video table; LoadVideos calls this before storing a fresh
                // first page.
                return database.DeleteAll<Video>();
            }
        }

        #endregion
    }
}
