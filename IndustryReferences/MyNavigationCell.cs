/*
 * ViewCell subclass with an empty constructor, adding no members of its own.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public class MyNavigationCell : ViewCell
    {
        public MyNavigationCell() 
        {
        }
    }
}
