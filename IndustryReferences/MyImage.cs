/*
 * Image subclass whose only addition is a settable ImageColor property.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
	public class MyImage : Image
	{
		public Color ImageColor { get; set; }
		public MyImage()
		{
		}
	}
}
