/*
 * A XAML markup extension that returns the localized string for the key in Text. Because Text is
 * the content property, a key can be written directly inside the markup. Each instance asks the
 * platform's ILocalize service for its culture when it is created.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Reflection;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace IndustryReferences
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "IndustryReferences.Resources.AppResources";

        public TranslateExtension()
        {
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                // Without a key, the result is an empty string.
                return "";
            }
            // An unknown key gives null.
            return new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly).GetString(Text, ci);
        }

        readonly CultureInfo ci;
    }
}
