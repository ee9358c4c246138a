/*
 * Landscape video list cell whose whole layout is defined in XAML.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public partial class VideoListCellLandscape : MyListCell
    {
        public VideoListCellLandscape()
        {
            InitializeComponent();
        }
    }
}
