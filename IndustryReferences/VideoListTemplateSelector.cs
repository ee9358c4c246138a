/*
 * Picks the portrait or landscape cell for video list rows, with each template created once per
 * selector.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public class VideoListTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate PortraitTemplate;
        private readonly DataTemplate LandscapeTemplate;

        public VideoListTemplateSelector()
        {
			PortraitTemplate = new DataTemplate(typeof(VideoListCellPortrait));
            LandscapeTemplate = new DataTemplate(typeof(VideoListCellLandscape));
        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Only the orientation stored by the last Globals.IsPortraitView call decides; the
            // item is not looked at.
            if (Globals.CurrentIsPortrait)
            {
                return PortraitTemplate;
            }
            else
            {
                return LandscapeTemplate;
            }
        }
    }
}
