/*
 * Fetches news, search results, filter options and videos over HTTP and turns the XML or JSON
 * replies into model objects. Each loader first checks Globals.IsConnected, builds its URL from
 * AppResources format strings, and uses a new HttpClient with a 15 second timeout. News and videos
 * are written to App.Database, search results go back to the caller, and filters are appended to a
 * list the caller supplies. Exceptions during a fetch are caught and reported as false, null or
 * ResultType.Error. The video paging position is kept between calls in Globals.VideoNextPageToken.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using IndustryReferences.Resources;

namespace IndustryReferences
{
    public static class MyDownloader
    {
        /// <summary>
        /// Downloads news for one language and stores it. With loadAll it fetches every page at 100
        /// per page, then deletes stored articles of that language that were not returned. Without
        /// it, one page of 3 is fetched and nothing is deleted. Returns false when offline or on
        /// any failure; storing starts only after all pages parse, so a failure writes nothing.
        /// </summary>
        public static async Task<bool> LoadNews(string language, bool loadAll = true)
        {
            if (Globals.IsConnected)
            {
                try
                {
                    var count = loadAll ? 100 : 3;
                    // Only articles online within the last 180 days are requested, with the cutoff
                    // formatted as yyyy-MM-dd for the URL.
                    var onlinefrom = DateTime.Now.Subtract(TimeSpan.FromDays(180)).ToString("yyyy-MM-dd");
                    var pageCount = 1;
                    var pageIndex = 1;
                    var list = new List<News>();

                    // The do-while always fetches at least one page. For example, if the first
                    // reply reports PageCount 3 and PageIndex 1, pageIndex becomes 2 and pages 2
                    // and 3 are requested before the loop stops.
                    do
                    {
                        var url = string.Format(AppResources.url_news, count, language, onlinefrom, pageIndex);
                        HttpClient client = new HttpClient();
                        client.Timeout = TimeSpan.FromSeconds(15);
                        var response = await client.GetStringAsync(url);
                        using (TextReader stringReader = new StringReader(response))
                        {
                            var document = XDocument.Load(stringReader);
                            // Each Pages element is one article. Descendants walks every nested
                            // level and ignores unknown names, and because names are compared as
                            // plain strings, they match only when the elements carry no XML
                            // namespace.
                            foreach (var pages in document.Descendants("Pages"))
                            {
                                var news = new News();
                                foreach (var node in pages.Descendants())
                                {
                                    if (node.Name.ToString().Equals("ArticleID")) { news.ArticleID = node.Value; }
                                    if (node.Name.ToString().Equals("Abstract")) { news.Abstract = node.Value; }
                                    if (node.Name.ToString().Equals("language")) { news.Language = node.Value.ToLower(); }
                                    if (node.Name.ToString().Equals("LinkFilename")) { news.LinkFilename = node.Value; }
                                    if (node.Name.ToString().Equals("NewsTitle")) { news.NewsTitle = node.Value; }
                                    if (node.Name.ToString().Equals("onlinedate")) { news.OnlineDate = node.Value; }
                                    if (node.Name.ToString().Equals("Thumbnail")) { news.Thumbnail = node.Value; }
                                }
                                list.Add(news);
                            }                            
                            // First throws when the reply has no Searchinfo element, which makes
                            // the whole load fail.
                            foreach (var node in document.Descendants("Searchinfo").First().Descendants())
                            {
                                // The server's PageIndex overwrites the local counter before the
                                // increment below, so paging follows the reply.
                                if (node.Name.ToString().Equals("PageCount")){ pageCount = Convert.ToInt32(node.Value); }
                                if (node.Name.ToString().Equals("PageIndex")) { pageIndex = Convert.ToInt32(node.Value); }
                            }
                        }
                        pageIndex++;
                    } while (loadAll && pageIndex <= pageCount);

                    foreach (var news in list)
                    {
                        // InsertNewsItem keeps the read flag of articles that are already stored.
                        App.Database.InsertNewsItem(news);                        
                    }
                    if (loadAll)
                    {
                        // Only a full load is pruned; a three-item load would otherwise delete
                        // every other stored article of the language.
                        App.Database.DeleteNewsItems(language, list);
                    }

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs one search request for a single language and returns that page of results as
        /// References. It also sets currentLanguage.TotalCount from the reply's ArticleCount.
        /// Returns null when offline or on any failure, and an empty collection when the reply
        /// holds no Pages.
        /// </summary>
        public static async Task<ObservableCollection<Reference>> LoadSearch(int index, Search currentSearch, LanguageItem currentLanguage)
        {
            if (Globals.IsConnected)
            {
                try
                {
                    // The result length comes from Globals.SearchLengthArray, indexed by the
                    // Settings.SearchLength choice.
                    var url = string.Format(AppResources.url_search, Globals.SearchLengthArray[Settings.SearchLength], index, currentLanguage.Code);
                    // Filter parameters are numbered from 4, so two filters append fragments
                    // numbered 4 and then 5; each number fills three slots of the keyfilter
                    // format.
                    var i = 4;
                    foreach (var filter in currentSearch.FilterList)
                    {
                        url += string.Format(AppResources.keyfilter, i, i, filter.Key, i);
                        i++;
                    }
                    if (!string.IsNullOrWhiteSpace(currentSearch.Fulltext))
                    {
                        // Escaping keeps spaces and symbols in the text from breaking the query
                        // string; blank text adds no parameter.
                        url += string.Format(AppResources.fulltext, Uri.EscapeDataString(currentSearch.Fulltext));
                    }

                    HttpClient client = new HttpClient();
                    client.Timeout = TimeSpan.FromSeconds(15);
                    var received = await client.GetStringAsync(url);
                    var list = new ObservableCollection<Reference>();

                    using (TextReader stringReader = new StringReader(received))
                    {
                        var document = XDocument.Load(stringReader);
                        // Unlike LoadNews, every element is scanned, so Pages and Searchinfo may
                        // appear at any depth and in any order.
                        foreach (var node in document.Descendants())
                        {
                            if (node.Name.ToString().Equals("Pages"))
                            {
                                var searchResult = new Reference();
                                foreach (var child in node.Descendants())
                                {
                                    if (child.Name.ToString().Equals("ArticleID")) { searchResult.ArticleID = child.Value; }
                                    if (child.Name.ToString().Equals("Abstract")) { searchResult.Abstract = child.Value; }
                                    if (child.Name.ToString().Equals("language")) { searchResult.Language = child.Value.ToLower(); }
                                    if (child.Name.ToString().Equals("LinkFilename")) { searchResult.LinkFilename = child.Value; }
                                    if (child.Name.ToString().Equals("NewsTitle")) { searchResult.NewsTitle = child.Value; }
                                    if (child.Name.ToString().Equals("onlinedate")) { searchResult.OnlineDate = child.Value; }
                                    if (child.Name.ToString().Equals("Thumbnail")) { searchResult.Thumbnail = child.Value; }
                                }
                                list.Add(searchResult);
                            }
                            else if (node.Name.ToString().Equals("Searchinfo"))
                            {
                                foreach (var child in node.Descendants())
                                {
                                    // Written onto the caller's LanguageItem, so the total is
                                    // still available after the call returns.
                                    if (child.Name.ToString().Equals("ArticleCount")) { currentLanguage.TotalCount = Convert.ToInt32(child.Value); }
                                }
                            }
                        }
                    }

                    return list;
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Fetches the child filters of filterItem for the current UI language and appends them to
        /// filterList, which is not cleared first. Returns NoFilter when the reply has no query
        /// entry, Ok after adding zero or more items, and Error when offline or on any failure.
        /// </summary>
        public static async Task<ResultType> LoadFilter(FilterItem filterItem, ObservableCollection<FilterItem> filterList)
        {
            if (Globals.IsConnected)
            {
                try
                {
                    var url = string.Format(AppResources.url_filter, AppResources.language, filterItem.Key);

                    HttpClient client = new HttpClient();
                    client.Timeout = TimeSpan.FromSeconds(15);
                    var response = await client.GetStringAsync(url);

                    // If NewDataSet is missing, the chained call throws and Error is returned; a
                    // missing query gives null instead.
                    var item = JObject.Parse(response).Value<JObject>("NewDataSet").Value<JToken>("query");
                    if (item == null)
                        return ResultType.NoFilter;
                    // The query may be an array of entries or a single entry as a bare object, and
                    // both shapes yield the same FilterItem fields. Any other token type adds
                    // nothing but still returns Ok.
                    if (item.Type == JTokenType.Array)
                    {
                        foreach (var x in item)
                        {
                            var label = x.Value<string>("label");
                            var key = x.Value<string>("key");
                            var subkey = x.Value<bool>("subkey");
                            var zaehler = x.Value<int>("zaehler");

                            var currentFilter = new FilterItem(label, key, subkey, zaehler);
                            filterList.Add(currentFilter);
                        }
                    }
                    else if (item.Type == JTokenType.Object)
                    {
                        var label = item.Value<string>("label");
                        var key = item.Value<string>("key");
                        var subkey = item.Value<bool>("subkey");
                        var zaehler = item.Value<int>("zaehler");

                        var currentFilter = new FilterItem(label, key, subkey, zaehler);
                        filterList.Add(currentFilter);
                    }

                    return ResultType.Ok;
                }
                catch (Exception)
                {
                    return ResultType.Error;
                }
            }
            return ResultType.Error;
        }

        /// <summary>
        /// Loads one page of the video list and stores it. When first is true it starts a new
        /// listing and replaces all stored videos; otherwise it fetches the page named by
        /// Globals.VideoNextPageToken and appends it. Returns false when offline or on any failure,
        /// leaving stored videos unchanged.
        /// </summary>
        public static async Task<bool> LoadVideos(bool first)
        {
            if (Globals.IsConnected)
            {
                try
                {
                    string key = null;
                    // The API key depends on the platform; on any other platform key stays null
                    // and the format fills that slot with an empty string.
                    if (Device.RuntimePlatform == Device.iOS)
                        key = AppResources.video_siemens_ios_key;
                    else if (Device.RuntimePlatform == Device.Android)
                        key = AppResources.video_siemens_android_key;

                    var url = string.Format(AppResources.url_videos, Globals.VideoLengthArray[Settings.VideoLength], AppResources.video_siemens_uploads_id, key);
                    // Continuation pages need the token saved by the previous call.
                    if (!first)
                        url += "&pageToken=" + Globals.VideoNextPageToken;

                    HttpClient client = new HttpClient();
                    client.Timeout = TimeSpan.FromSeconds(15);
                    var received = await client.GetStringAsync(url);
                    JObject response = JObject.Parse(received);
                    var list = new List<Video>();

                    // Top-level properties are visited in reply order, and only three keys are
                    // used.
                    foreach (var responseItem in response)
                    {
                        if (responseItem.Key.Equals("nextPageToken"))
                        {
                            // Saved globally so that the next call with first set to false
                            // continues from here.
                            Globals.VideoNextPageToken = responseItem.Value.ToString();
                        }
                        else if (responseItem.Key.Equals("pageInfo"))
                        {
                            // Every pageInfo value must be an integer for this conversion, and
                            // totalResults must be present; its value is kept in Settings.
                            var dictionary = JsonConvert.DeserializeObject<Dictionary<string, int>>(responseItem.Value.ToString());
                            Settings.VideoTotalResults = dictionary["totalResults"];
                        }
                        else if (responseItem.Key.Equals("items"))
                        {
                            var items = JArray.Parse(responseItem.Value.ToString());
                            foreach (var item in items)
                            {
                                // Each item must carry snippet, resourceId and a medium thumbnail;
                                // if any is missing, the call throws and the whole page fails.
                                var snippet = item.Value<JToken>("snippet");
                                var resourceId = snippet.Value<JToken>("resourceId");
                                var thumbnails = snippet.Value<JToken>("thumbnails");
                                var medium = thumbnails.Value<JToken>("medium");

                                var video = new Video();
                                video.VideoID = resourceId.Value<string>("videoId");
                                video.Title = snippet.Value<string>("title");
                                video.Description = snippet.Value<string>("description");
                                video.OnlineDate = snippet.Value<string>("publishedAt");
                                video.Thumbnail = medium.Value<string>("url");
                                // Position sets the order used by GetVideoItems and
                                // GetAllVideoItems.
                                video.Position = snippet.Value<int>("position");
                                list.Add(video);
                            }
                        }
                    }

                    // The delete comes only after a successful parse, so a failed first load keeps
                    // the old list.
                    if (first)
                        App.Database.DeleteVideoItems();
                    App.Database.InsertVideoItems(list);

                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }
    }
}
