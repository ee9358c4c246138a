using Xamarin.Forms;

namespace IndustryReferences
{
    /// <summary>
    /// WebView subclass with an empty constructor, adding no members of its own.
    /// </summary>
    public class MyWebView : WebView
    {
        public MyWebView() 
        {
        }
    }
}
