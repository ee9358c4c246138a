/*
 * Hosts the Xamarin.Forms App on Android after setting up Adobe Mobile, the current-activity
 * plugin, cached images and Forms. Analytics lifecycle collection follows pause and resume. An
 * "article_id" extra from the launch intent or a new intent is stored and removed from the intent,
 * then on resume handed to the App to open that reference.
 */
using System;
using FFImageLoading.Forms.Platform;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace IndustryReferences.Droid
{
    /// <summary>
    /// SingleTop sends relaunches to OnNewIntent on the existing activity, and handled size and
    /// orientation changes keep the activity from being recreated.
    /// </summary>
    [Activity(Label = "Industry References", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, Icon = "@drawable/app_icon", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : FormsAppCompatActivity
    {
		private String ArticleID;
		private bool LoadArticle;
		private App MyApp { get; set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
            Com.Adobe.Mobile.Config.SetContext(this.ApplicationContext);
            
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
			base.OnCreate(savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            CachedImageRenderer.Init(false);

            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            MyApp = new App();

			LoadApplication(MyApp);
		}

        protected override void OnPause()
        {
            Com.Adobe.Mobile.Config.PauseCollectingLifecycleData();
            base.OnPause();
        }

        protected override void OnResume()
		{
            Com.Adobe.Mobile.Config.CollectLifecycleData();
            
            CheckForArticleID(this.Intent);

			if (LoadArticle)
			{
				// Cleared first so that later resumes without a new article open nothing.
				LoadArticle = false;
				MyApp.HandleAction(DoAction.OpenReference, ArticleID);
			}

            base.OnResume();
		}

		protected override void OnNewIntent(Intent intent)
		{
			CheckForArticleID(intent);
			base.OnNewIntent(intent);
		}

		private void CheckForArticleID(Intent intent)
		{
			if (intent.Extras != null)
			{
				var articleID = intent.Extras.GetString("article_id");
				if (articleID != null)
				{
					ArticleID = articleID;
					LoadArticle = true;
					// Removing the extra stops the launch intent, which is rechecked on every
					// resume, from reopening the same article.
					intent.RemoveExtra("article_id");
				}
			}
		}
	}
}
