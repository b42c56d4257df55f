using Prism.Events;

namespace Bellabex.Modules.LockedMenu.ViewModel
{
    /// <summary>
    /// The locked menu's aggregator, shared with the screens that publish keyboard events to it.
    /// </summary>
    public class ScreenMenuViewModel
    {
        public static IEventAggregator EventAggregator { get; } = new EventAggregator();
    }
}
