/*
 * Picks the portrait or landscape cell for news list rows. Both templates are created once per
 * selector.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public class NewsListTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate PortraitTemplate;
        private readonly DataTemplate LandscapeTemplate;

        public NewsListTemplateSelector()
		{
            PortraitTemplate = new DataTemplate(typeof(NewsListCellPortrait));
            LandscapeTemplate = new DataTemplate(typeof(NewsListCellLandscape));
		}
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
            // The choice ignores the item and reads only Globals.CurrentIsPortrait, the value
            // stored by the last IsPortraitView call.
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
