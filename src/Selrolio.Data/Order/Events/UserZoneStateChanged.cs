/*
 * Prism event reporting that the user zone at a given position moved from OldState to NewState.
 */
using Selrolio.Data.Configuration.Models;
using Prism.Events;

namespace Selrolio.Data.Order.Events
{
    public class UserZoneStateChangedEventArgs
    {
        public int Position { get; set; }
        public UserZoneState OldState { get; set; }
        public UserZoneState NewState { get; set; }
    }

    public class UserZoneStateChangedEvent : PubSubEvent<UserZoneStateChangedEventArgs> { }
}
