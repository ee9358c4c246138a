/*
 * ContentPage subclass whose only addition is a settable EnableSwipeToPop flag.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public class MyPage : ContentPage
    {
        public bool EnableSwipeToPop { get; set; }

        public MyPage()
        {
        }
    }
}
