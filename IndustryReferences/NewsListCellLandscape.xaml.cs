/*
 * Landscape news list cell whose whole layout is defined in XAML.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public partial class NewsListCellLandscape : MyListCell
    {
        public NewsListCellLandscape()
        {
            InitializeComponent();
        }
    }
}
