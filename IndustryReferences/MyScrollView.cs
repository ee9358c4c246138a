/*
 * ScrollView subclass with an empty constructor, adding no members of its own.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public class MyScrollView : ScrollView
    {
        public MyScrollView() 
        {
        }
    }
}
