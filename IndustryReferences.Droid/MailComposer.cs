using Android.Content;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using AndroidUri = Android.Net.Uri;

[assembly: Dependency(typeof(IndustryReferences.Droid.MailComposer))]

namespace IndustryReferences.Droid
{
    /// <summary>
    /// Starts a new mail to the recipient with the subject; false when no mail app takes it.
    /// </summary>
    public class MailComposer : IMailComposer
    {
        public bool SendMail(string recipient, string subject)
        {
            var intent = new Intent(Intent.ActionSendto, AndroidUri.Parse("mailto:" + recipient));
            intent.PutExtra(Intent.ExtraSubject, subject);
            try
            {
                CrossCurrentActivity.Current.Activity.StartActivity(intent);
                return true;
            }
            catch (ActivityNotFoundException)
            {
                return false;
            }
        }
    }
}
