using Prism.Events;

namespace Bellabex.Modules.Dysplay.Events
{
	/// <summary>
	/// Asks the host to show a media full screen (a zoomed picture or an opened document).
	/// </summary>
	public class DisplayImageEvent : PubSubEvent<DisplayImageEventArgs>
	{
	}

	public class DisplayImageEventArgs
	{
		public object Sender { get; set; }

		public MediaModel Media { get; set; }
	}
}
