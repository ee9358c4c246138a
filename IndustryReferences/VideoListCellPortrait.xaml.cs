/*
 * Portrait video list cell whose whole layout is defined in XAML.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public partial class VideoListCellPortrait : MyListCell
    {
        public VideoListCellPortrait()
        {
            InitializeComponent();
        }
    }
}
