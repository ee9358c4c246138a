/*
 * Starts the app with one MainPage, kept in the static Main so any code can reach it. HandleAction
 * turns a DoAction request into a menu selection. It picks a navigation item by index and writes
 * that item's Parameter1 and Parameter2 before calling SelectItem, so the opened page can read
 * them. Database hands out one shared MyDatabase, created the first time it is read.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IndustryReferences
{
   public partial class App : Application
   {
      /// <summary>
      /// Set only in the constructor, so it is null until App has been constructed.
      /// </summary>
      public static MainPage Main { get; set; }

      public App()
      {
         InitializeComponent();

         // The same instance is both stored in Main and made the root page, so actions sent
         // through HandleAction act on the page being shown.
         Main = new MainPage();

         MainPage = Main;
      }

      protected override void OnStart() { }
      protected override void OnSleep() { }
      protected override void OnResume() { }

      /// <summary>
      /// Menu positions are fixed here: 1 is news and also opens a reference, 2 search, 3
      /// favourites, 4 videos. Reordering NavigationItems changes what each action opens. Unlisted
      /// actions only pop the top modal.
      /// </summary>
      public void HandleAction(DoAction action, string parameterValue = null)
      {
         // close any modals
         if (Main.Detail.Navigation.ModalStack.Count > 0)
            Main.Detail.Navigation.PopModalAsync(false);

         if (action == DoAction.ShowNews)
         {
            // Unlike OpenReference, this does not write Parameter1 before selecting the news item.
            var navigationItem = Main.MyNavigationPage.NavigationItems[1];
            Main.SelectItem(navigationItem);
            return;
         }

         if (action == DoAction.ShowNewSearch)
         {
            // The search item is shared; SelectItem resets both of its parameters once the page
            // has opened.
            var navigationItem = Main.MyNavigationPage.NavigationItems[2];
            // Parameter2 is not written here, only the kind of search in Parameter1.
            navigationItem.Parameter1 = SearchAction.New;
            Main.SelectItem(navigationItem);
            return;
         }

         if (action == DoAction.SearchText)
         {
            var navigationItem = Main.MyNavigationPage.NavigationItems[2];
            navigationItem.Parameter1 = SearchAction.Text;
            // Parameter1 says what kind of search to run and Parameter2 carries its input; for
            // example, SearchText with "steel" sets Text and "steel".
            navigationItem.Parameter2 = parameterValue;
            Main.SelectItem(navigationItem);
            return;
         }

         if (action == DoAction.SearchFilter)
         {
            var navigationItem = Main.MyNavigationPage.NavigationItems[2];
            navigationItem.Parameter1 = SearchAction.Filter;
            navigationItem.Parameter2 = parameterValue;
            Main.SelectItem(navigationItem);
            return;
         }

         if (action == DoAction.SearchError)
         {
            var navigationItem = Main.MyNavigationPage.NavigationItems[2];
            // Only Parameter1 is set; parameterValue is ignored for this action.
            navigationItem.Parameter1 = SearchAction.Error;
            Main.SelectItem(navigationItem);
            return;
         }

         if (action == DoAction.ShowFavorites)
         {
            var navigationItem = Main.MyNavigationPage.NavigationItems[3];
            Main.SelectItem(navigationItem);
            return;
         }

         if (action == DoAction.ShowVideos)
         {
            var navigationItem = Main.MyNavigationPage.NavigationItems[4];
            Main.SelectItem(navigationItem);
            return;
         }

         if (action == DoAction.OpenReference)
         {
            var navigationItem = Main.MyNavigationPage.NavigationItems[1];
            // parameterValue defaults to null, so a call without it selects the news item with a
            // null Parameter1.
            navigationItem.Parameter1 = parameterValue;
            Main.SelectItem(navigationItem);
            return;
         }
      }

      /// <summary>
      /// Backing field for Database; null until the property is first read.
      /// </summary>
      static MyDatabase database;

      // Create the database connection as a singleton.
      public static MyDatabase Database
      {
         get
         {
            // Created on first read only; every later read returns the same instance.
            if (database == null)
            {
               database = new MyDatabase();
            }
            return database;
         }
      }
   }
}
