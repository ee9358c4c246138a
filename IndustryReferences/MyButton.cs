/*
 * Button subclass whose only addition is a settable NewBottomPadding integer.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
	public class MyButton : Button
	{
		public MyButton()
		{
		}

		public int NewBottomPadding { get; set; }
	}
}
