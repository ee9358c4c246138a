/*
 * Declares two members: reading the current CultureInfo and setting the locale.
 */
using System.Globalization;

namespace IndustryReferences
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale();
    }
}
