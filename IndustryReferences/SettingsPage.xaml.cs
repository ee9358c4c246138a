/*
 * Builds a settings screen that fills four pickers from Globals arrays, selects each at the index
 * stored in Settings, and shows the chosen entry in a matching label. Settings holds positions in
 * those arrays, not the values, so each change handler stores the picker's new index and reads the
 * label text back from the same array. Two tap handlers flip boolean settings and swap a checkbox
 * image; the tracking one also passes the new state to the ITracker service. Size changes move two
 * sub-grids between portrait and landscape cells, and the focus handlers hide the pickers and
 * disable the tap layouts until focus leaves.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using IndustryReferences.Resources;

namespace IndustryReferences
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);

            // Subscribed so the layout is recomputed every time the page's size changes, which
            // places the two sub-grids for the current orientation.
            SizeChanged += SettingsPage_SizeChanged;

            //news age
            foreach (string age in Globals.NewsAgeStringArray)
            {
                // Items must be added before SelectedIndex is set, and the stored index must lie
                // within the array or the label lookup below throws.
                newsAgePicker.Items.Add(age);
            }
            newsAgePicker.SelectedIndex = Settings.NewsAge;
            newsAgeLabel.Text = Globals.NewsAgeStringArray[Settings.NewsAge];

            //search length
            foreach (int length in Globals.SearchLengthArray)
            {
                searchLengthPicker.Items.Add(length.ToString());
            }
            searchLengthPicker.SelectedIndex = Settings.SearchLength;
            searchLengthLabel.Text = Globals.SearchLengthArray[Settings.SearchLength].ToString();

            //video length
            foreach (int length in Globals.VideoLengthArray)
            {
                videoLengthPicker.Items.Add(length.ToString());
            }
            videoLengthPicker.SelectedIndex = Settings.VideoLength;
            videoLengthLabel.Text = Globals.VideoLengthArray[Settings.VideoLength].ToString();

            //text size
            foreach (string size in Globals.TextSizeArray)
            {
                textSizePicker.Items.Add(size);
            }
            textSizePicker.SelectedIndex = Settings.ReferenceTextSize;
            textSizeLabel.Text = Globals.TextSizeArray[Settings.ReferenceTextSize];

            // Shows the stored booleans as checkbox images before any tap has happened.
            SetNewsReadImage();
            SetTrackingImage();

            DependencyService.Get<ITracker>().TrackPage(AppResources.track_settings);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                MainPage.SetItem(Globals.IndexFromType(GetType()), null);
            }
        }

        void SettingsPage_SizeChanged(object sender, EventArgs e)
        {
            // Both sub-grids are removed first so the Add calls that follow place each one exactly
            // once, whichever orientation was active before.
            myGrid.Children.Remove(textSizeGrid);
            myGrid.Children.Remove(trackingGrid);

            // A square page (Height equal to Width) takes the landscape branch.
            if (Height > Width)
            {
                SetPortraitView();
            }
            else
            {
                SetLandscapeView();
            }
        }

        void SetPortraitView()
        {
            // Add takes column then row, so portrait puts both grids side by side in row 2, while
            // landscape stacks them in column 2, rows 0 and 1.
            myGrid.Children.Add(textSizeGrid, 0, 2);
            myGrid.Children.Add(trackingGrid, 1, 2);
        }

        void SetLandscapeView()
        {
            myGrid.Children.Add(textSizeGrid, 2, 0);
            myGrid.Children.Add(trackingGrid, 2, 1);
        }

        void Handle_NewsAge_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The raw picker index is stored and then used directly as the array index for the
            // label.
            Settings.NewsAge = newsAgePicker.SelectedIndex;
            newsAgeLabel.Text = Globals.NewsAgeStringArray[Settings.NewsAge];
        }

        void Handle_NewsRead_Tapped(object sender, EventArgs e)
        {
            // Toggles the stored value first, so the image below reflects the new state.
            Settings.NewsReadHide = !Settings.NewsReadHide;
            SetNewsReadImage();
        }

        void SetNewsReadImage()
        {
            if (Settings.NewsReadHide)
            {
                // A checked box means read news is hidden.
                newsReadImage.Source = "icon_checkbox_on";
            }
            else
            {
                newsReadImage.Source = "icon_checkbox_off";
            }
        }

        void Handle_SearchLength_SelectedIndexChanged(object sender, EventArgs e)
        {
            Settings.SearchLength = searchLengthPicker.SelectedIndex;
            searchLengthLabel.Text = Globals.SearchLengthArray[Settings.SearchLength].ToString();
        }

        void Handle_VideoLength_SelectedIndexChanged(object sender, EventArgs e)
        {
            Settings.VideoLength = videoLengthPicker.SelectedIndex;
            videoLengthLabel.Text = Globals.VideoLengthArray[Settings.VideoLength].ToString();
        }

        void Handle_Tracking_Tapped(object sender, EventArgs e)
        {
            Settings.TrackingDisabled = !Settings.TrackingDisabled;
            // Called after the toggle, so OptOut receives true once tracking has just been
            // disabled.
            DependencyService.Get<ITracker>().OptOut(Settings.TrackingDisabled);
            SetTrackingImage();
        }

        void Handle_TextSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            Settings.ReferenceTextSize = textSizePicker.SelectedIndex;
            textSizeLabel.Text = Globals.TextSizeArray[Settings.ReferenceTextSize];
        }

        void SetTrackingImage()
        {
            if (Settings.TrackingDisabled)
            {
                // A checked box here means tracking is disabled, not enabled.
                trackingImage.Source = "icon_checkbox_on";
            }
            else
            {
                trackingImage.Source = "icon_checkbox_off";
            }
        }

        void Handle_Unfocused(object sender, FocusEventArgs e)
        {
            // Restores exactly the controls that Handle_Focused turned off.
            newsAgePicker.IsVisible = true;
            searchLengthPicker.IsVisible = true;
            videoLengthPicker.IsVisible = true;
            newsReadLayout.IsEnabled = true;
            trackingLayout.IsEnabled = true;
            textSizePicker.IsVisible = true;
        }

        void Handle_Focused(object sender, FocusEventArgs e)
        {
            // Pickers are hidden outright, while the two tap layouts are only disabled and stay
            // visible.
            newsAgePicker.IsVisible = false;
            searchLengthPicker.IsVisible = false;
            videoLengthPicker.IsVisible = false;
            newsReadLayout.IsEnabled = false;
            trackingLayout.IsEnabled = false;
            textSizePicker.IsVisible = false;
        }
    }
}
