namespace Bellabex.Modules.Dysplay
{
	/// <summary>
	/// A picture, video or document of the product sheet.
	/// </summary>
	public class MediaModel
	{
		/// <summary>
		/// Absolute path or URI of the file.
		/// </summary>
		public string MediaPath { get; set; }
	}
}
