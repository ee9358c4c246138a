/*
 * CarouselPage subclass with an empty constructor, adding no behaviour of its own.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
	public class MyCarouselPage : CarouselPage
	{
		public MyCarouselPage() : base()
		{
		}
	}
}
