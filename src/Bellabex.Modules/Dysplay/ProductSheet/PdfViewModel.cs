/*
 * Gallery view model for PDF media, with its own name and icon. Its start command publishes
 * DisplayImageEvent for the media passed as the command parameter rather than the selected one.
 */
using Norbezo.Localization;
using Norbezo.Utils;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using Prism.Commands;
using Bellabex.Modules.Dysplay.Events;

namespace Bellabex.Modules.Dysplay.ProductSheet
{
	public class PdfViewModel : GalleryViewModel
	{
		public ICommand PdfStartCommand { get; set; }

		public PdfViewModel(List<MediaModel> medias): base(medias)
		{
			PdfStartCommand = new DelegateCommand<MediaModel>(OnPdfStart);
			 Name= Dysplay.Modules_Pdf;
			Icon = Application.Current.FindResource(new ComponentResourceKey(typeof(GalleryView), "PdfMenuIcon")) as StreamGeometry;
		}

		/// <summary>
		/// Publishes nothing until an aggregator has been set.
		/// </summary>
		private void OnPdfStart(MediaModel media)
		{
			if (EventAggregator != null)
			{
				this.EventAggregator.GetEvent<DisplayImageEvent>().Publish(new DisplayImageEventArgs()
				{
					Sender = this,
					Media = media
				});
			}
		}

		/// <summary>
		/// Overrides the base handler so a locale change reloads the PDF name instead of the
		/// gallery name.
		/// </summary>
		protected override void OnLocaleChanged(object sender, LocaleChangedEventArgs e)
		{
			Name = Dysplay.Modules_Pdf;
		}
	}
}
