/*
 * Keeps user preferences through the settings plugin, each stored under its own property name.
 * Every read returns the stored value or the given default, and every write replaces the value at
 * once, so there is no separate load or save step. Some values are indexes rather than amounts;
 * NewsAge picks an entry of Globals.NewsAgeArray.
 */
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using System.Collections.Generic;

namespace IndustryReferences
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters.
    /// </summary>
    public static class Settings
    {
        private static ISettings AppSettings
        {
            get
            {
                // Fetched on each access rather than held in a field.
                return CrossSettings.Current;
            }
        }

        #region Setting Constants

        /// <summary>
        /// for uprgades etc.
        /// </summary>
        public static int AppVersion
        {
            get
            {
                // Reads 100 until a value is written. The key is the property name via nameof, so
                // renaming a property moves it to a new key, and the old value is no longer read.
                return AppSettings.GetValueOrDefault(nameof(AppVersion), 100);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(AppVersion), value);
            }
        }

        public static int NewsAge
        {
            get
            {
                // An index, not a number of days: the default 3 maps through Globals.NewsAgeArray
                // to 180 days in Reference.IsInTime.
                return AppSettings.GetValueOrDefault(nameof(NewsAge), 3);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NewsAge), value);
            }
        }

        public static bool NewsReadHide
        {
            get
            {
                // Reads false until a value is written.
                return AppSettings.GetValueOrDefault(nameof(NewsReadHide), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(NewsReadHide), value);
            }
        }

        public static int SearchLength
        {
            get
            {
                // Reads 0 until a value is written.
                return AppSettings.GetValueOrDefault(nameof(SearchLength), 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(SearchLength), value);
            }
        }

        public static int VideoLength
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(VideoLength), 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(VideoLength), value);
            }
        }

        public static int VideoTotalResults
        {
            get
            {
                // Reads -1 until a value is written.
                return AppSettings.GetValueOrDefault(nameof(VideoTotalResults), -1);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(VideoTotalResults), value);
            }
        }

        public static int ReferenceTextSize
        {
            get
            {
                // Falls back to the Default member of Zoom, cast to int.
                return AppSettings.GetValueOrDefault(nameof(ReferenceTextSize), (int)Zoom.Default);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(ReferenceTextSize), value);
            }
        }

        public static bool TrackingDisabled
        {
            get
            {
                // Tracking counts as disabled until this is set otherwise.
                return AppSettings.GetValueOrDefault(nameof(TrackingDisabled), true);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(TrackingDisabled), value);
            }
        }

        public static bool TrackingNoteShown
        {
            get
            {
                return AppSettings.GetValueOrDefault(nameof(TrackingNoteShown), false);
            }
            set
            {
                AppSettings.AddOrUpdateValue(nameof(TrackingNoteShown), value);
            }
        }
        #endregion
    }
}
