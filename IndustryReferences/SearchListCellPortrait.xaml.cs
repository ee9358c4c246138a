/*
 * Portrait search result list cell whose whole layout is defined in XAML.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public partial class SearchListCellPortrait : MyListCell
    {
        public SearchListCellPortrait()
        {
            InitializeComponent();
        }
    }
}
