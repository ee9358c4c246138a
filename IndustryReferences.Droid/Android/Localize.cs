using System;
using System.Globalization;
using System.Threading;
using Xamarin.Forms;

[assembly: Dependency(typeof(IndustryReferences.Android.Localize))]

namespace IndustryReferences.Android
{
	public class Localize : ILocalize
	{
		public Localize()
		{
		}

		public CultureInfo GetCurrentCultureInfo()
		{
			var androidLocale = Java.Util.Locale.Default; // gets the current locale
			// Locale.ToString joins language and region with an underscore, but CultureInfo
			// expects a hyphen, so "en_US" becomes "en-US".
			var netLanguage = androidLocale.ToString().Replace("_", "-"); // turns pt_BR into pt-BR
			return new CultureInfo(netLanguage);
		}

		public void SetLocale()
		{
			var androidLocale = Java.Util.Locale.Default; // gets the current locale
			var netLanguage = androidLocale.ToString().Replace("_", "-"); // turns pt_BR into pt-BR
			var ci = new CultureInfo(netLanguage);
			// Sets both the formatting culture and the resource-lookup culture, and only on the
			// calling thread.
			Thread.CurrentThread.CurrentCulture = ci;
			Thread.CurrentThread.CurrentUICulture = ci;
		}
	}
}
