// Stand-in for the app's web services for news, search, filters, articles and videos, which cannot be
// reached here. Every answer is computed from data.json (beside this file, copied to the output) and
// the request. Listens on http://localhost:5080 unless --urls (or ASPNETCORE_URLS) says otherwise.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;

var builder = WebApplication.CreateBuilder(args);
// Only when neither --urls nor ASPNETCORE_URLS gave an address does the fixed localhost port
// apply.
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://localhost:5080");
}
var app = builder.Build();

var readOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
// A missing or unreadable data.json throws here, so the service never starts; property names match
// the records whatever their case.
var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), readOptions)!;
var writeOptions = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

// Ages become dates once, at start-up, so the sample never ages out of the app's time windows.
var started = DateTime.Now;
// Age counts whole days back from the start-up date at midnight, so an article with Age 3 started
// on the 10th reads as online on the 7th.
DateTime OnlineDate(Article a) => started.Date.AddDays(-a.Age);

// Every filter key with its node and its parent, for "lies beneath" and for finding children.
var nodes = new Dictionary<string, FilterNode>(StringComparer.OrdinalIgnoreCase);
var parents = new Dictionary<string, string?>(StringComparer.OrdinalIgnoreCase);
// Walks the tree depth first; a key that appears twice keeps the node and parent seen last.
void Index(List<FilterNode> list, string? parent)
{
    foreach (var node in list)
    {
        nodes[node.Key] = node;
        parents[node.Key] = parent;
        Index(node.Children ?? [], node.Key);
    }
}
Index(data.Filters, null);

// Yields the key itself, then each parent up to a top-level key; a key absent from the tree yields
// only itself, because its parent lookup gives null.
IEnumerable<string> Lineage(string? key)
{
    while (key != null)
    {
        yield return key;
        key = parents.GetValueOrDefault(key);
    }
}

bool Same(string? a, string? b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
// With under set, an article tagged with a child key also carries every ancestor of it: tagged
// "steel" beneath "materials", it carries "materials" under but not exactly.
bool Carries(Article a, string key, bool under) => a.Filters.Any(f => under ? Lineage(f).Any(k => Same(k, key)) : Same(f, key));
string Base(HttpRequest request) => $"{request.Scheme}://{request.Host}";
string FileName(Article a) => $"reference_{a.Id}.htm";

// The XML both news and search answer with: one Pages element per article on the page, then Searchinfo.
IResult PagesXml(IEnumerable<Article> found, int size, int page, HttpRequest request)
{
    // Newest first (smallest Age), with Id breaking ties, so pages stay stable between requests.
    var all = found.OrderBy(a => a.Age).ThenBy(a => a.Id).ToList();
    // PageCount rounds up: 11 articles at size 5 give (11 + 4) / 5 = 3. A page past the end gives
    // no Pages elements but still a Searchinfo.
    var root = new XElement("NewDataSet",
        all.Skip((page - 1) * size).Take(size).Select(a => new XElement("Pages",
            new XElement("ArticleID", a.Id),
            new XElement("Abstract", a.Abstract),
            new XElement("language", a.Language),
            new XElement("LinkFilename", FileName(a)),
            new XElement("NewsTitle", a.Title),
            new XElement("onlinedate", OnlineDate(a).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture)),
            new XElement("Thumbnail", $"{Base(request)}/media/thumb_{a.Id}.jpg"))),
        new XElement("Searchinfo",
            new XElement("PageCount", (all.Count + size - 1) / size),
            new XElement("PageIndex", page),
            new XElement("ArticleCount", all.Count)));
    // XElement's text carries no declaration, so it is written in front by hand.
    return Results.Text($"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n{root}", "application/xml", Encoding.UTF8);
}

IResult Json(object value, int status = 200) => Results.Text(JsonSerializer.Serialize(value, writeOptions), "application/json", Encoding.UTF8, status);

app.MapGet("/news", (HttpRequest request, int? count, string? language, string? onlinefrom, int? page) =>
{
    var from = DateTime.MinValue;
    // The "is not > 0" tests reject both a missing value and zero or less; onlinefrom may be left
    // out, which keeps every date.
    if (count is not > 0 || page is not > 0 || string.IsNullOrEmpty(language)
        || (!string.IsNullOrEmpty(onlinefrom) && !DateTime.TryParseExact(onlinefrom, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out from)))
    {
        return Results.BadRequest("count, language and page are needed; onlinefrom is yyyy-MM-dd");
    }
    // Both sides are midnight dates, so an article online exactly on onlinefrom is included.
    var found = data.Articles.Where(a => Same(a.Language, language) && OnlineDate(a) >= from);
    return PagesXml(found, count.Value, page.Value, request);
});

// Filters come as filter<n>=key&value<n>=<filter key>&mode<n>=under; every one must match.
app.MapGet("/search", (HttpRequest request, int? pagesize, int? page, string? language, string? fulltext) =>
{
    if (pagesize is not > 0 || page is not > 0 || string.IsNullOrEmpty(language))
    {
        return Results.BadRequest("pagesize, page and language are needed");
    }
    var filters = new List<(string Key, bool Under)>();
    foreach (var (name, value) in request.Query)
    {
        // Only parameters named filter plus digits whose value is "key" count; any other filterN
        // value is ignored.
        var number = Regex.Match(name, @"^filter(\d+)$", RegexOptions.IgnoreCase);
        if (number.Success && Same(value, "key"))
        {
            string? key = request.Query["value" + number.Groups[1].Value];
            if (string.IsNullOrEmpty(key))
            {
                return Results.BadRequest($"{name} has no value{number.Groups[1].Value}");
            }
            var mode = request.Query["mode" + number.Groups[1].Value].ToString();
            // A missing mode or "under" also matches descendants of the key; any other mode needs
            // the exact key.
            filters.Add((key, mode.Length == 0 || Same(mode, "under")));
        }
    }
    // Every filter must hold, so no filters lets every article of the language through; fulltext
    // is trimmed and found in the title or the abstract, ignoring case.
    var found = data.Articles.Where(a => Same(a.Language, language)
        && filters.All(f => Carries(a, f.Key, f.Under))
        && (string.IsNullOrWhiteSpace(fulltext)
            || a.Title.Contains(fulltext.Trim(), StringComparison.OrdinalIgnoreCase)
            || a.Abstract.Contains(fulltext.Trim(), StringComparison.OrdinalIgnoreCase)));
    return PagesXml(found, pagesize.Value, page.Value, request);
});

// The children of a key (the root when key is empty): one object, an array, or no "query" at all.
app.MapGet("/filter", (string? language, string? key) =>
{
    if (string.IsNullOrEmpty(language))
    {
        return Results.BadRequest("language is needed");
    }
    // An unknown key answers 404, while an empty key means the top level.
    if (!string.IsNullOrEmpty(key) && !nodes.ContainsKey(key))
    {
        return Results.NotFound();
    }
    var children = string.IsNullOrEmpty(key) ? data.Filters : nodes[key].Children ?? [];
    // The label falls back from the lowercased language to "en" to the bare key; zaehler counts
    // the language's articles carrying the child or anything beneath it.
    var items = children.Select(c => new
    {
        label = c.Label.GetValueOrDefault(language.ToLowerInvariant()) ?? c.Label.GetValueOrDefault("en") ?? c.Key,
        key = c.Key,
        subkey = c.Children is { Count: > 0 },
        zaehler = data.Articles.Count(a => Same(a.Language, language) && Carries(a, c.Key, true))
    }).ToList();
    var set = new Dictionary<string, object>();
    // One child is sent as a lone object and several as an array; none leaves "query" out
    // entirely.
    if (items.Count == 1)
    {
        set["query"] = items[0];
    }
    else if (items.Count > 1)
    {
        set["query"] = items;
    }
    return Json(new Dictionary<string, object> { ["NewDataSet"] = set });
});

// Shaped like a video API's playlist items; the page token is "next-<start index>".
app.MapGet("/videos", (HttpRequest request, int? maxResults, string? playlistId, string? pageToken) =>
{
    // Errors come back as JSON with the status code repeated in the body.
    if (playlistId == null || !data.Playlists.TryGetValue(playlistId, out var videos))
    {
        return Json(new { error = new { code = 404, message = $"Playlist '{playlistId}' not found" } }, 404);
    }
    // Without maxResults five videos are sent; outside 1 to 50 is refused.
    var size = maxResults ?? 5;
    var start = 0;
    var token = Regex.Match(pageToken ?? "", @"^next-(\d+)$");
    // A token must read next-N with N no greater than the playlist length; N equal to the length
    // gives an empty items list, and an N too large for int is refused.
    if (size < 1 || size > 50 || (!string.IsNullOrEmpty(pageToken) && (!token.Success || !int.TryParse(token.Groups[1].Value, out start) || start > videos.Count)))
    {
        return Json(new { error = new { code = 400, message = "maxResults must be 1 to 50 and pageToken one this service gave" } }, 400);
    }
    // Each item's position counts from the whole playlist, so with start 5 the first item has
    // position 5; publishedAt is 09:00 on the day Age days before start-up.
    var response = new JsonObject
    {
        ["kind"] = "youtube#playlistItemListResponse",
        ["pageInfo"] = new JsonObject { ["totalResults"] = videos.Count, ["resultsPerPage"] = size },
        ["items"] = JsonSerializer.SerializeToNode(videos.Skip(start).Take(size).Select((v, i) => new
        {
            kind = "youtube#playlistItem",
            id = $"{playlistId}.{v.Id}",
            snippet = new
            {
                publishedAt = started.Date.AddDays(-v.Age).AddHours(9).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture),
                title = v.Title,
                description = v.Description,
                thumbnails = new { medium = new { url = $"{Base(request)}/media/video_{v.Id}.jpg", width = 320, height = 180 } },
                playlistId,
                position = start + i,
                resourceId = new { kind = "youtube#video", videoId = v.Id }
            }
        }), writeOptions)
    };
    // With 12 videos and size 5, start 0 gets next-5, start 5 gets next-10, and start 10 gets no
    // token.
    if (start + size < videos.Count)
    {
        // Index 1 places the token right after "kind" in the written object.
        response.Insert(1, "nextPageToken", $"next-{start + size}");
    }
    return Json(response);
});

// New-style pages link style_kf_default.css and a plain mailto:, old-style ones style_default.css and
// a mailto: with ?subject=; the app swaps the stylesheet name for its text size.
app.MapGet("/article/{language}/{file}", (HttpRequest request, string language, string file) =>
{
    // The file name must equal reference_<Id>.htm ignoring case, and the article must be in the
    // language of the path.
    var a = data.Articles.FirstOrDefault(x => Same(x.Language, language) && Same(FileName(x), file));
    if (a == null)
    {
        return Results.NotFound();
    }
    var site = Base(request);
    var title = WebUtility.HtmlEncode(a.Title);
    // Filter keys without a node are dropped; labels use only the article's language, falling back
    // to the key, never to "en".
    var topics = string.Join(", ", a.Filters.Where(nodes.ContainsKey).Select(f => nodes[f].Label.GetValueOrDefault(a.Language) ?? f));
    // The subject is URL-escaped here and the whole address HTML-encoded again where it goes into
    // the href.
    var mail = a.Old ? $"mailto:references@example.com?subject={Uri.EscapeDataString(a.Title)}" : "mailto:references@example.com";
    var html = $"""
        <!DOCTYPE html>
        <html lang="{a.Language}">
        <head>
            <meta charset="utf-8">
            <meta name="viewport" content="width=device-width, initial-scale=1">
            <title>{title}</title>
            <link rel="stylesheet" type="text/css" href="{site}/css/{(a.Old ? "style_default.css" : "style_kf_default.css")}">
        </head>
        <body class="{(a.Old ? "reference-old" : "reference")}">
            <h1>{title}</h1>
            <p class="date">{OnlineDate(a).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture)}</p>
            <p class="abstract">{WebUtility.HtmlEncode(a.Abstract)}</p>
            <p><a href="{site}/media/picture_{a.Id}.jpg"><img src="{site}/media/thumb_{a.Id}.jpg" alt="{title}" width="160" height="90"></a></p>
            <p class="topics">{WebUtility.HtmlEncode(topics)}</p>
            <ul>
                <li><a href="{site}/media/reference_{a.Id}.pdf">PDF</a></li>
                <li><a href="http://www.example.com/references/{a.Id}">Web</a></li>
                <li><a href="{WebUtility.HtmlEncode(mail)}">E-mail</a></li>
            </ul>
        </body>
        </html>
        """;
    return Results.Content(html, "text/html", Encoding.UTF8);
});

// Blocks, serving requests until the host shuts down.
app.Run();

/// <summary>
/// The shape data.json must have: the filter tree, the articles, and video lists keyed by playlist
/// id.
/// </summary>
record Data(List<FilterNode> Filters, List<Article> Articles, Dictionary<string, List<VideoItem>> Playlists);
record FilterNode(string Key, Dictionary<string, string> Label, List<FilterNode>? Children);
/// <summary>
/// Age is in days before start-up; Filters holds filter keys, which may lie anywhere in the tree.
/// </summary>
record Article(string Id, string Language, int Age, bool Old, string Title, string Abstract, List<string> Filters);
record VideoItem(string Id, int Age, string Title, string Description);
