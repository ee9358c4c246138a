/*
 * Portrait start-screen layout bound to the shared StartPageViewModel. Besides taps on all news,
 * all videos and single items, it offers search and favorites buttons, and every handler passes
 * its tap unchanged to the owning StartPage.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public partial class StartPagePortrait : ContentView
    {
        private StartPageViewModel ViewModel { get; set; }
        private StartPage Start { get; set; }

        public StartPagePortrait(StartPage start, StartPageViewModel viewModel)
        {
            InitializeComponent();
            Start = start;
            ViewModel = viewModel;
            BindingContext = ViewModel;
        }

        void Handle_AllNews_Clicked(object sender, System.EventArgs e)
        {
            Start.AllNewsTapped();
        }

        void Handle_AllVideos_Clicked(object sender, System.EventArgs e)
        {
            Start.AllVideosTapped();
        }

        void Handle_Search_Clicked(object sender, System.EventArgs e)
        {
            Start.SearchTapped();
        }

        void Handle_Favorites_Clicked(object sender, System.EventArgs e)
        {
            Start.FavoritesTapped();
        }

        void Handle_Tapped(object sender, System.EventArgs e)
        {
            // The tag is the tap gesture's CommandParameter as text; the parameter must be set,
            // because a null value makes ToString throw.
            string tag = ((TappedEventArgs)e).Parameter.ToString();
            Start.HandleItemTapped(tag);
        }
    }
}
