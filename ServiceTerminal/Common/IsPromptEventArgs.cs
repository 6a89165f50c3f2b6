/*
 * Routed event arguments that carry a single yes-or-no flag, IsPrompt, along with the routed event
 * and its source.
 */
using System.Windows;

namespace WorkStation.UI.Common
{
    public class IsPromptEventArgs : RoutedEventArgs
    {
        public bool IsPrompt { get; set; }

        public IsPromptEventArgs(RoutedEvent routedEvent, object source) :  
            base(routedEvent, source)
        {
        }
    }
}
