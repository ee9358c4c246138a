/*
 * A language row whose context action deselects its LanguageItem and has the SearchNewPage held in
 * the parent's binding context reload the list; the cast throws if that context is another type.
 * When its binding context changes, the action is removed while Globals.NewSearchLanguageCount is
 * 1 and restored otherwise.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IndustryReferences
{	
    [XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class LanguageListCell : ViewCell
	{
		public LanguageListCell ()
		{
			InitializeComponent ();
		}

		void Handle_Delete_Clicked (object sender, EventArgs e)
		{
			MenuItem mi = (MenuItem)sender;
			LanguageItem li = (LanguageItem)mi.CommandParameter;
			SearchNewPage snp = (SearchNewPage)this.Parent.BindingContext;
			li.IsSelected = false;
			snp.ReloadLanguageListView();
		}

		void Handle_BindingContextChanged(object sender, EventArgs e)
		{
			if (Globals.NewSearchLanguageCount == 1)
			{
				// The Contains checks stop the action being removed twice or added twice when the
				// binding context changes again.
				if (this.ContextActions.Contains(myContextAction))
				{
                    this.ContextActions.Remove(myContextAction);
				}
			} 
			else 
			{
				if (!this.ContextActions.Contains(myContextAction))
				{
                    this.ContextActions.Add(myContextAction);
				}
			}
		}
	}
}
