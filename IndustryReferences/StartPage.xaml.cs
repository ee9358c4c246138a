/*
 * Home page that shows either a portrait or a landscape view, both sharing one StartPageViewModel.
 * The view model is filled with the first two news and video items from the database, and taps are
 * forwarded to MainPage navigation or to detail pages. While Globals reports news or videos still
 * loading, the page subscribes to the static NewsLoaded and VideosLoaded events, reloads when they
 * fire and then unsubscribes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using IndustryReferences.Resources;

namespace IndustryReferences
{
    public partial class StartPage : ContentPage
    {
		StartPageViewModel ViewModel { get; set; }

        MainPage Main { get; set; }
		StartPagePortrait PortraitView { get; set; }
		StartPageLandscape LandscapeView { get; set; }

		public StartPage(MainPage main)
        {
            InitializeComponent();

			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

			ViewModel = new StartPageViewModel();
			// Both views are built once and share the view model, so switching orientation keeps
			// the loaded content.
			PortraitView = new StartPagePortrait(this, ViewModel);
			LandscapeView = new StartPageLandscape(this, ViewModel);

            this.SizeChanged += StartPage_SizeChanged;

            Main = main;	
			LoadNews();
			LoadVideos();
			AddEvents();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<ITracker>().TrackPage(AppResources.track_start);
			AddEvents();
            if (Device.RuntimePlatform == Device.Android)
            {
                MainPage.SetItem(Globals.IndexFromType(GetType()), null);
            }
        }

		void StartPage_SizeChanged(object sender, EventArgs e)
		{
			if (Device.Idiom == TargetIdiom.Tablet)
			{
				Content = PortraitView;
			}
			else if (Device.Idiom == TargetIdiom.Phone)
			{
				if (Height > Width)
				{
					Content = PortraitView;
				}
                else
                {
					Content = LandscapeView;
                }
			}
			else {
				Content = PortraitView;
			}
		}

		void AddEvents()
		{
			Globals.NewsLoaded -= Globals_NewsLoaded;
			if (Globals.isLoadingNews)
			{
				Globals.NewsLoaded += Globals_NewsLoaded;
			}

			Globals.VideosLoaded -= Globals_VideosLoaded;
			if (Globals.isLoadingVideos)
			{
				Globals.VideosLoaded += Globals_VideosLoaded;
			}
		}

        void LoadNews()
		{
			var newsItems = App.Database.GetNewsItems(2);
			// With nothing stored yet, the spinner shows while news is still loading and the
			// placeholder shows otherwise.
			if (newsItems.Count == 0)
			{
				if (Globals.isLoadingNews)
				{
					ViewModel.NewsIndicator = true;
					ViewModel.NewsPlaceholder = false;
				}
				else
				{
                    ViewModel.NewsIndicator = false;
					ViewModel.NewsPlaceholder = true;
                }
			}
			else
			{
				ViewModel.NewsIndicator = false;
				ViewModel.NewsPlaceholder = false;

				// With a single item, only News1 and HasNews1 are set.
				if (newsItems.Count >= 1)
				{
					ViewModel.News1 = newsItems[0];
					ViewModel.HasNews1 = true;
				}
				if (newsItems.Count >= 2)
				{
					ViewModel.News2 = newsItems[1];
					ViewModel.HasNews2 = true;
				}   
			}

			// The badge callback runs after every news reload, including the reload after ShowNews
			// marks an item read.
			if (Globals.UpdateBadge != null)
			{
				Globals.UpdateBadge(null, null);
			}
        }

		void LoadVideos()
		{
			var videoItems = App.Database.GetVideoItems(2);
			if (videoItems.Count == 0)
			{
				if (Globals.isLoadingVideos)
				{
					ViewModel.VideosIndicator = true;
					ViewModel.VideosPlaceholder = false;
				}
				else
				{
					ViewModel.VideosIndicator = false;
					ViewModel.VideosPlaceholder = true;
				}
			}
			else
			{
				ViewModel.VideosIndicator = false;
				ViewModel.VideosPlaceholder = false;

				if (videoItems.Count >= 1)
				{
					ViewModel.Video1 = videoItems[0];
					ViewModel.HasVideo1 = true;
				}
				if (videoItems.Count >= 2)
				{
					ViewModel.Video2 = videoItems[1];
					ViewModel.HasVideo2 = true;
				}
			}
		}

		void Globals_VideosLoaded(object sender, EventArgs e)
		{
			// The load is over, so the static event lets go of this page.
			Globals.VideosLoaded -= Globals_VideosLoaded;
			LoadVideos();
		}

		void Globals_NewsLoaded(object sender, EventArgs e)
		{
			Globals.NewsLoaded -= Globals_NewsLoaded;
			LoadNews();
		}

		public void AllNewsTapped()
		{
			// These four methods select fixed positions in MainPage's NavigationItems, so
			// reordering that list changes where each tap leads.
			Main.SelectItem(Main.MyNavigationPage.NavigationItems[1]);
		}

		public void AllVideosTapped()
		{
			Main.SelectItem(Main.MyNavigationPage.NavigationItems[4]);
		}

		public void SearchTapped()
		{
			Main.SelectItem(Main.MyNavigationPage.NavigationItems[2]);
		}

		public void FavoritesTapped()
		{
			Main.SelectItem(Main.MyNavigationPage.NavigationItems[3]);
		}

		void Handle_Info_Clicked(object sender, EventArgs e)
		{
			Navigation.PushModalAsync(new InfoPage());
		}

		public void HandleItemTapped(string tag)
		{
			// Tags come from the views; an unknown tag does nothing.
			switch (tag)
			{
				case "news_1":
					ShowNews(ViewModel.News1);
					break;
				case "news_2":
					ShowNews(ViewModel.News2);
					break;
				case "video_1":
					ShowVideo(ViewModel.Video1);
					break;
				case "video_2":
					ShowVideo(ViewModel.Video2);
					break;
			}
		}

		public void ShowNews(Reference news)
		{
			// An unread item is marked read and saved, and the news is reloaded so the shared view
			// model reflects the change before navigating.
			if (!news.IsRead)
			{
				news.IsRead = true;
				App.Database.UpdateReferenceItem(news);
				LoadNews();
			}

			if (Globals.IsConnected)
			{
				Navigation.PushAsync(new ReferencePage(ReferenceOpenedFrom.Start, news, null));
			}
			else
			{
				Navigation.PushAsync(new ReferenceShortPage(ReferenceOpenedFrom.Start, news));
			}
		}

		public void ShowVideo(Video video)
		{
			// Online, iOS pushes a page and Android hands the video to IOpenVideo; other platforms
			// do nothing.
			if (Globals.IsConnected)
			{
				if (Device.RuntimePlatform == Device.iOS)
				{
					Navigation.PushAsync(new VideoPageiOS(video));
				}
				else if (Device.RuntimePlatform == Device.Android)
				{
					DependencyService.Get<IOpenVideo>().Open(video);
				}
			}
			else
			{
				DisplayAlert(AppResources.note, AppResources.error_connection, AppResources.ok);
			}
		}
	}
}
