using Prism.Events;

namespace Launcher.Core.Events
{
    /// <summary>
    /// The launcher's one event aggregator.
    /// </summary>
    public static class LauncherAggregator
    {
        public static IEventAggregator Instance { get; } = new EventAggregator();
    }
}
