/*
 * Shows a modal list of languages that the user toggles on and off, never letting the last
 * selected one be cleared. It sets IsSelected on the LanguageItem objects it was given, which are
 * the same objects SearchNewPage holds, so that page sees the new choices when it reloads. After
 * each tap the bound collection is rebuilt so that the list redraws.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using IndustryReferences.Resources;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IndustryReferences
{
    public partial class SearchLanguagePage : ContentPage
    {
        private ObservableCollection<LanguageItem> _languageListFull;
        public ObservableCollection<LanguageItem> LanguageListFull
        {
            get
            {
                return _languageListFull;
            }
            set
            {
                if (object.Equals(_languageListFull, value)) return;
                _languageListFull = value;
                OnPropertyChanged("LanguageListFull");
            }
        }

        #region -- Public constructors --
        public SearchLanguagePage(ObservableCollection<LanguageItem> list)
        {
            InitializeComponent();

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            BindingContext = this;

            LanguageListFull = list;

            DependencyService.Get<ITracker>().TrackPage(AppResources.track_select_language);
        }
        #endregion
        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;

            // A selected row is cleared only when another row is also selected. With two selected,
            // tapping one leaves one selected. With one selected, the tap changes nothing.
            if (((LanguageItem)e.SelectedItem).IsSelected)
            {
                if (GetSelectedCount() > 1)
                    ((LanguageItem)e.SelectedItem).IsSelected = false;
            }
            else
                ((LanguageItem)e.SelectedItem).IsSelected = true;   

            // A new collection holding the same items gets a new reference, so the setter's Equals
            // check passes and PropertyChanged makes the list re-read IsSelected. Resetting
            // SelectedItem lets the same row be tapped again; the null check at the top ignores
            // the event that this reset raises.
            LanguageListFull = new ObservableCollection<LanguageItem>(LanguageListFull);
            ((MyListView)sender).SelectedItem = null;
        }

        private void Handle_Done_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private int GetSelectedCount()
        {
            // Counts every item whose IsSelected is true.
            return LanguageListFull.Where(language => language.IsSelected).ToList().Count;
        }
    }
}
