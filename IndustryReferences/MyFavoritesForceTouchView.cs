/*
 * ContentPage subclass with an empty constructor and no members of its own.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
	public class MyFavoritesForceTouchView : ContentPage
	{
		public MyFavoritesForceTouchView()
		{
		}
	}
}
