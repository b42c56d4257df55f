/*
 * Prism event asking for an IPopup to be shown at a given screen position.
 */
using Selrolio.Data.Navigation.Contracts;
using Prism.Events;

namespace Selrolio.Data.Navigation.Events
{
    public class PopupRequestedEventArgs
    {
        public int Position { get; set; }

        public IPopup Popup { get; set; }
    }

    public class PopupRequestedEvent : PubSubEvent<PopupRequestedEventArgs> { }
}
