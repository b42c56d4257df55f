using Norbezo.ViewModels;

namespace Bellabex.Modules.Dysplay.ProductSheet
{
	/// <summary>
	/// The text of the product information panel.
	/// </summary>
	public class InformationViewModel : BaseViewModel
	{
		private string _text;

		public string Text
		{
			get { return _text; }
			set
			{
				_text = value;
				OnPropertyChanged("Text");
			}
		}
	}
}
