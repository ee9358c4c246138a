/*
 * A search stored through SQLite with an auto-numbered ID, its text, its time and two flags,
 * IsHistory and IsSaved. The language and filter lists are held only in memory and are not stored
 * with it. The time is written and read back in German format, and the display properties build
 * their text from these parts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using SQLite;
using IndustryReferences.Resources;

namespace IndustryReferences
{
    public class Search
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Fulltext { get; set; }
        public string SearchDate { get; set; }
        public bool IsHistory { get; set; }
        public bool IsSaved { get; set; }

        [Ignore]
        public ObservableCollection<LanguageItem> LanguageList { get; set; }
        [Ignore]
        public ObservableCollection<FilterItem> FilterList { get; set; }

        public Search() { }

        public Search(string fulltext, ObservableCollection<LanguageItem> languageList, 
							ObservableCollection<FilterItem> filterList, bool isHistory, bool isSaved)
		{
			Fulltext = fulltext;
			LanguageList = languageList;
			FilterList = filterList;
			IsHistory = isHistory;
			IsSaved = isSaved;
            UpdateDate();
		}

        public void UpdateDate()
        {
            IFormatProvider culture = new CultureInfo("de-DE");
            // Stored as text in de-DE format, so Date can parse it back with the same culture on
            // any device.
            SearchDate = DateTime.Now.ToString(culture);
        }

        [Ignore]
        public DateTime Date
        {
            get
            {
                IFormatProvider culture = new CultureInfo("de-DE");
                return Convert.ToDateTime(SearchDate, culture);
            }
        }

        [Ignore]
        public string ConvertedDate
        {
            get
            {
                // Puts the short date on the first line and the short time on the second.
                return String.Format("{0}\n{1}", Date.ToString("d"), Date.ToString("t"));
            }
        }

        [Ignore]
        public string HistoryText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // The search text and the filters each get a labelled part, with the filters on
                // their own line when both are present; with neither, the result is empty.
                if (!string.IsNullOrWhiteSpace(Fulltext))
                {
                    sb.Append(AppResources.menu_search + ": " + Fulltext);
                }
                if (FilterList != null && FilterList.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(Fulltext))
                    {
                        sb.AppendLine();
                    }
                    sb.Append(AppResources.filter_title + ": ");
                    foreach (FilterItem filter in FilterList)
                    {
                        sb.Append(filter.Name + ", ");
                    }
                    // Drops the trailing comma and space after the last name, so filters A and B
                    // give "A, B".
                    sb.Remove(sb.Length - 2, 2);
                }
                return sb.ToString();
            }
        }
        [Ignore]
        public string HistoryLanguage
        {
            get
            {
                if (LanguageList == null || LanguageList.Count == 0)
                {
                    // Returns null, not an empty string, when no language is set.
                    return null;
                }
                string languages = string.Empty;
                foreach (LanguageItem item in LanguageList)
                {
                    languages = languages + item.LanguageString + ", ";
                }
                // Removes the final separator, so two languages read as "first, second" using
                // their localized names.
                languages = languages.Remove(languages.Length - 2, 2);
                return languages;
            }
        }
    }
}
