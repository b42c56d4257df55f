/*
 * Prism event asking for navigation to a Route at a given screen position, with a Direction value
 * passed along to subscribers.
 */
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Navigation.Models;
using Prism.Events;

namespace Selrolio.Data.Navigation.Events
{
    public class NavigationRequestedEventArgs
    {
        public Route Destination { get; set; }
        public int Position { get; set; }

        public Direction Direction { get; set; }
    }

    public class NavigationRequestedEvent : PubSubEvent<NavigationRequestedEventArgs> { }
}
