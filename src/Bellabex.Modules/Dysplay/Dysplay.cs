using System.Resources;

namespace Bellabex.Modules.Dysplay
{
	/// <summary>
	/// The captions of the product-sheet modules (Dysplay.resx), in the current UI language.
	/// </summary>
	public class Dysplay
	{
		private static readonly ResourceManager resourceMan = new ResourceManager("Bellabex.Modules.Dysplay.Dysplay", typeof(Dysplay).Assembly);

		public static string Modules_Gallery
		{
			get { return resourceMan.GetString("Modules_Gallery"); }
		}

		public static string Modules_Pdf
		{
			get { return resourceMan.GetString("Modules_Pdf"); }
		}
	}
}
