using System.Globalization;
using System.Resources;

namespace Bellabex.Modules.Dysplay
{
	/// <summary>
	/// The captions of the product-sheet modules (Dysplay.resx), in the current UI language.
	/// </summary>
	public class Dysplay
	{
		private static readonly ResourceManager resourceMan = new ResourceManager("Bellabex.Modules.Dysplay.Dysplay", typeof(Dysplay).Assembly);

		public static ResourceManager ResourceManager
		{
			get { return resourceMan; }
		}

		public static CultureInfo Culture { get; set; }

		public static string Modules_Gallery
		{
			get { return ResourceManager.GetString("Modules_Gallery", Culture); }
		}

		public static string Modules_Pdf
		{
			get { return ResourceManager.GetString("Modules_Pdf", Culture); }
		}
	}
}
