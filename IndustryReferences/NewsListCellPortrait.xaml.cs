/*
 * Portrait news list cell whose whole layout is defined in XAML.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public partial class NewsListCellPortrait : MyListCell
    {
        public NewsListCellPortrait()
        {
            InitializeComponent();
        }
    }
}
