// Stand-in for the Plugin.Share plug-in, which NuGet does not serve here: only the members the app
// calls. Share shows the shared text on the phone's screen (standard output) as a share sheet would.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public class ShareOptions
    {
        public string ChooserTitle { get; set; }
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static ShareImplementation Current { get; } = new ShareImplementation();
    }

    public class ShareImplementation
    {
        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            Console.WriteLine("[share sheet: " + options?.ChooserTitle + "] " + message.Text.Replace(Environment.NewLine, " | "));
            return Task.FromResult(true);
        }
    }
}
