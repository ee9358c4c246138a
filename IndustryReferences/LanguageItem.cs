/*
 * A language choice for a search, stored through SQLite with an auto-numbered ID and linked to a
 * search by SearchId. The count, the selection flag and the display name live only in memory.
 */
using SQLite;
using IndustryReferences.Resources;

namespace IndustryReferences
{
    public class LanguageItem
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Ignore]
        public int TotalCount { get; set; }
        [Ignore]
        public bool IsSelected { get; set; }
        [Ignore]
        public string LanguageString 
        { 
            get
            {
                // Turns the code into its localized name; any code outside the six listed ones
                // yields an empty string.
                switch (Code)
                {
                    case "en":
                        return AppResources.en;
                    case "de":
                        return AppResources.de;
                    case "fr":
                        return AppResources.fr;
                    case "it":
                        return AppResources.it;
                    case "es":
                        return AppResources.es;
                    case "zh":
                        return AppResources.zh;
                    default:
                        return "";
                }
            }
        }

        public string Code { get; set; }
        public int SearchId { get; set; }

        public LanguageItem() { }

		/// <summary>
		/// SearchId defaults to -1 when no search is given.
		/// </summary>
		public LanguageItem(string code, int searchId = -1)
		{
			Code = code;
			SearchId = searchId;
		}
    }
}
