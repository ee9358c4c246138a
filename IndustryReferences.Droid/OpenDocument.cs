using System;
using Android.Content;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using AndroidUri = Android.Net.Uri;

[assembly: Dependency(typeof(IndustryReferences.Droid.OpenDocument))]

namespace IndustryReferences.Droid
{
    /// <summary>
    /// Hands a PDF's address to the app that shows PDFs; the hud text is only shown on iOS.
    /// </summary>
    public class OpenDocument : IOpenDocument
    {
        public void OpenPDF(Uri uri, string hudText)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(AndroidUri.Parse(uri.ToString()), "application/pdf");
            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }
    }
}
