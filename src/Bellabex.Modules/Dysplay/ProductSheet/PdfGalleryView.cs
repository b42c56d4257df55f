/*
 * Templated control whose look comes from its default style and whose data context is read as a
 * PdfViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bellabex.Modules.Dysplay.ProductSheet
{
	public class PdfGalleryView : Control
	{
		#region ViewModel

		public PdfViewModel ViewModel
		{
			get { return DataContext as PdfViewModel; }
			set { DataContext = value; }
		}

		#endregion ViewModel

		static PdfGalleryView()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PdfGalleryView), new FrameworkPropertyMetadata(typeof(PdfGalleryView)));
		}
	}
}
