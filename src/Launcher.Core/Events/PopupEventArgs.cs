using System.Windows.Media;

namespace Launcher.Core.Events
{
    public class PopupEventArgs
    {
        public string Message { get; set; }

        public Brush Background { get; set; }

        /// <summary>
        /// Seconds the message stays on screen.
        /// </summary>
        public int ActiveTime { get; set; }
    }
}
