/*
 * Describes one menu entry: its title, its icon, the page type to open and two untyped values
 * passed to that page. Only Badge raises PropertyChanged, so a bound view refreshes for badge
 * changes alone.
 */
using System.ComponentModel;

namespace IndustryReferences
{
   public class NavigationItem : INotifyPropertyChanged
   {
      private string _badge;

      public string Title { get; set; }
      public string IconSource { get; set; }
      public System.Type TargetType { get; set; }
      public object Parameter1 { get; set; }
      public object Parameter2 { get; set; }
      public string Badge
      {
         get => _badge;
         set
         {
            _badge = value;
            this.OnPropertyChanged("Badge");
         }
      }

      public event PropertyChangedEventHandler PropertyChanged;

      public void OnPropertyChanged(string name = "")
      {
         // With no subscribers the event is null, so the method returns without raising it.
         if (PropertyChanged == null)
            return;

         PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
   }
}
