/*
 * Landscape search result list cell whose whole layout is defined in XAML.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public partial class SearchListCellLandscape : MyListCell
    {
        public SearchListCellLandscape()
        {
            InitializeComponent();
        }
    }
}
