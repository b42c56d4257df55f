using System.Windows.Media;

namespace Bellabex.Modules.Dysplay
{
	/// <summary>
	/// A part of the product sheet, shown with its caption and its menu icon.
	/// </summary>
	public interface IDysplayModule
	{
		string Name { get; set; }

		StreamGeometry Icon { get; set; }
	}
}
