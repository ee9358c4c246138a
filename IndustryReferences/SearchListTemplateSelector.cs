/*
 * Picks the portrait or landscape cell for search list rows; each template is created once per
 * selector.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
    public class SearchListTemplateSelector : DataTemplateSelector
    {
		private readonly DataTemplate PortraitTemplate;
        private readonly DataTemplate LandscapeTemplate;

        public SearchListTemplateSelector()
		{
            PortraitTemplate = new DataTemplate(typeof(SearchListCellPortrait));
            LandscapeTemplate = new DataTemplate(typeof(SearchListCellLandscape));
		}
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// The item is not looked at: only Globals.CurrentIsPortrait, stored by the last
			// IsPortraitView call, decides.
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
