using Prism.Events;

namespace Bellabex.Modules.LockedMenu.Events
{
    /// <summary>
    /// Published when a text field gains or loses the on-screen keyboard.
    /// </summary>
    public class KeyboardEvent : PubSubEvent<CustomKeyboardEventArgs>
    {
    }

    public class CustomKeyboardEventArgs
    {
        public object Sender { get; set; }

        public bool GotFocus { get; set; }
    }
}
