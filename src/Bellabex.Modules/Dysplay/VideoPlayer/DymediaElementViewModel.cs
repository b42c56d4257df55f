using Norbezo.ViewModels;

namespace Bellabex.Modules.Dysplay.VideoPlayer
{
	/// <summary>
	/// View model of a media element; the gallery keeps one for its host to bind.
	/// </summary>
	public class DymediaElementViewModel : BaseViewModel
	{
	}
}
