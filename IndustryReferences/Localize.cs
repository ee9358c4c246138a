/*
 * Looks up localized strings from the app's resource set, in the culture reported by the
 * platform's ILocalize service. That culture is fetched once, when the class is first used.
 */
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;

namespace IndustryReferences
{
    public class Localize
    {
        static readonly CultureInfo ci;
        static Localize()
        {
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

		public static string GetString(string key, string comment)
		{
            // Builds a new ResourceManager on each call; an unknown key returns null.
            return new ResourceManager("IndustryReferences.Resources.AppResources", typeof(Localize).GetTypeInfo().Assembly).GetString(key, ci);
		}
    }
}
