/*
 * Chooses the layout for favourite list rows by orientation. Both templates are built once, and
 * each request returns the portrait or landscape one according to Globals.CurrentIsPortrait at
 * that moment.
 */
using Xamarin.Forms;

namespace IndustryReferences
{
	public class FavoritesListTemplateSelector : DataTemplateSelector
	{
		private readonly DataTemplate PortraitTemplate;
		private readonly DataTemplate LandscapeTemplate;

		public FavoritesListTemplateSelector()
		{
			PortraitTemplate = new DataTemplate(typeof(FavoritesListCellPortrait));
			LandscapeTemplate = new DataTemplate(typeof(FavoriteListCellLandscape));
		}

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// The item and container are not consulted, so every row created while in one
			// orientation gets the same template.
			if (Globals.CurrentIsPortrait)
				return PortraitTemplate;
			return LandscapeTemplate;
		}
	}
}
