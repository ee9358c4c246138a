// Stand-in for the Android API that the Android head calls (Activity and its lifecycle, Intent,
// Bundle, Context, the Activity attribute, Android.Net.Uri, Java.Util.Locale). Android does not run
// here: the phone stand-in (Phone.cs) creates the activity and drives its lifecycle, and an intent
// started by the app is shown on the phone's screen as another app opening.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public IEnumerable<string> KeySet() => values.Keys;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => values[key] = value;

        public void Remove(string key) => values.Remove(key);

        public bool IsEmpty => values.Count == 0;
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;

        public override string ToString() => text;
    }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>
        /// Returns this context itself, unlike Android, where the application context is the app's
        /// single Application object.
        /// </summary>
        public Context ApplicationContext => this;

        public virtual void StartActivity(Intent intent)
        {
            // Android would look for an activity that handles the intent. Here the intent goes to
            // the phone, which either shows it as another app opening or throws
            // ActivityNotFoundException.
            Phone.Phone.Current.OpenOtherApp(intent);
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        Android.OS.Bundle extras;

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }

        /// <summary>Null while the intent holds no extra, as on Android.</summary>
        public Android.OS.Bundle Extras => extras == null || extras.IsEmpty ? null : extras;

        public Intent PutExtra(string name, string value)
        {
            extras = extras ?? new Android.OS.Bundle();
            extras.PutString(name, value);
            return this;
        }

        public void RemoveExtra(string name) => extras?.Remove(name);

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        /// <summary>
        /// Unlike Android's "Intent { act=... dat=... }" form, this prints action=, data= and
        /// type=, then each extra as key=value, joined by spaces.
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string> { "action=" + Action };
            if (Data != null) parts.Add("data=" + Data);
            if (Type != null) parts.Add("type=" + Type);
            if (Extras != null) parts.AddRange(Extras.KeySet().Select(key => key + "=" + Extras.GetString(key)));
            return string.Join(" ", parts);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum LaunchMode
    {
        Multiple,
        SingleTop
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        public Android.Content.Intent Intent { get; set; }

        protected internal virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }

        protected internal virtual void OnResume() { }

        protected internal virtual void OnPause() { }

        protected internal virtual void OnNewIntent(Android.Content.Intent intent) { }
    }
}

namespace Java.Util
{
    public class Locale
    {
        readonly string name;

        Locale(string name) { this.name = name; }

        /// <summary>This machine's culture in Android's form, such as en_US.</summary>
        public static Locale Default => new Locale(CultureInfo.CurrentCulture.Name.Replace("-", "_"));

        public override string ToString() => name;
    }
}
