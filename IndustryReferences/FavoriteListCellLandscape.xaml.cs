/*
 * Landscape favorite-reference cell whose delete menu item removes its reference from the page
 * list and the database, then reloads the list.
 */
using System;
using Xamarin.Forms;

namespace IndustryReferences
{
    public partial class FavoriteListCellLandscape : MyListCell
    {
        public FavoriteListCellLandscape()
        {
            InitializeComponent();
        }

        void Handle_Delete_Clicked(object sender, EventArgs e)
        {
            Reference reference = (Reference)((MenuItem)sender).CommandParameter;
            // The parent's binding context must be the FavoritesPage.
            FavoritesPage page = (FavoritesPage)Parent.BindingContext;
            page.FavoritesList.Remove(reference);
            App.Database.DeleteFavoriteItem(reference);
            page.ReloadListView(false);
        }
    }
}
