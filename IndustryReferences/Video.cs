/*
 * A video record stored through SQLite and keyed by VideoID, with Position stored alongside it.
 */
using System;
using System.Globalization;
using SQLite;

namespace IndustryReferences
{
    public class Video
    {
		public Video(){}
		[PrimaryKey]
		public string VideoID { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
        public string OnlineDate { get; set; }
        public string Thumbnail { get; set; }
        public int Position { get; set; }

		[Ignore]
		public string ConvertedDate
		{
			get
			{
                IFormatProvider culture = new CultureInfo("en-US");
                // OnlineDate is read in US month-first order and shown as a short date in the
                // device's culture.
                return Convert.ToDateTime(OnlineDate, culture).ToString("d");
			}
		}
	}
}
