/*
 * ListView subclass adding settable state: a scrolling flag, a NativeControl object, a selection
 * permission flag and a separator inset.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public class MyListView : ListView
    {
        public bool IsScrolling { get; set; } = false;
        public object NativeControl;
        public bool AllowSelection { get; set; }
        public int MySeparatorInset { get; set; } = 0;

        public MyListView()
        {
        }
    }
}
