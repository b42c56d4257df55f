using Prism.Events;

namespace Launcher.Core.Events
{
    /// <summary>
    /// Asks the main window to show a short message.
    /// </summary>
    public class PopupEvent : PubSubEvent<PopupEventArgs>
    {
    }
}
