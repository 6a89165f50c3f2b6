/*
 * Routed event arguments that carry the chosen usage-and-dosage item as an untyped object, along
 * with the routed event and its source.
 */
using System.Windows;

namespace WorkStation.UI.Common
{
    public class UsageAndDosageSelectedEventArgs : RoutedEventArgs
    {
        public object SelectedItem { get; set; }

        public UsageAndDosageSelectedEventArgs(RoutedEvent routedEvent, object source) : 
            base(routedEvent, source)
        {
        }
    }
}
