/*
 * An article record stored through SQLite and keyed by ArticleID. Its date is kept as text and
 * parsed on each read, and the computed properties are not stored.
 */
using System;
using Xamarin.Forms;
using System.Globalization;
using System.Net.Http;
using SQLite;

namespace IndustryReferences
{
	public class Reference
    {
        public Reference() 
        {
            IsRead = false;
        }

		[PrimaryKey]
        public string ArticleID { get; set; }
        public string Abstract { get; set; }
        public string Language { get; set; }
        public string LinkFilename { get; set; }
        public string NewsTitle { get; set; }
        public string OnlineDate { get; set; }
        public string Thumbnail { get; set; }
        public bool IsRead { get; set; }

        [Ignore]
        public DateTime Date
        {
            get
            {
                // OnlineDate is read in German day-first order, whatever the device culture.
                IFormatProvider culture = new CultureInfo("de-DE");
                return Convert.ToDateTime(OnlineDate, culture);
            }
        }
        [Ignore]
        public string ConvertedDate
        {
            get
            {
                return Date.ToString("d");
            }
        }
        [Ignore]
        public bool IsInTime
        {
            get
            {
                // With the default NewsAge of 3, this steps back 180 days and then to that day's
                // midnight. An article dated any time on that day therefore still counts as in
                // time.
                DateTime today = DateTime.Now.Subtract(TimeSpan.FromDays(Globals.NewsAgeArray[Settings.NewsAge]));
                today = today.Subtract(today.TimeOfDay);
                return Date >= today;
            }
        }

        [Ignore]
        public bool ShowNewSign
        {
            get
            {
                // Shows the new marker until the item is marked read.
                return !IsRead;
            }
        }
    }
}
