/*
 * Builds the demo window from the example's library modules. The constructor wires the
 * product-sheet tabs and binds the weather tab. Once the window has loaded, it collects helper
 * results, renders the menu PDF into page pictures, checks for and applies an update, and then
 * refreshes the weather. The gallery and documents view models share one event aggregator, so a
 * single subscription handles their display requests. A PDF request becomes page pictures in a
 * folder beside the file; any other request opens the picture in an owned window.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Bellabex.Modules.Dysplay;
using Bellabex.Modules.Dysplay.Events;
using Bellabex.Modules.Dysplay.ProductSheet;
using Bellabex.Modules.Weather;
using Norbezo.Localization;
using Norbezo.Utils;
using Prism.Events;

namespace LibraryExample
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// One instance serves both the weather tab binding and every RefreshWeather call, so a
        /// refresh updates what the tab shows.
        /// </summary>
        private readonly WeatherViewModel _weather = new WeatherViewModel();

        public MainWindow()
        {
            // The named tabs and HelperResults exist only after InitializeComponent, so
            // ShowProductSheet and the DataContext assignment must come after it.
            InitializeComponent();
            ShowProductSheet();
            WeatherTab.DataContext = _weather;
            // The results are built up and written to HelperResults only once, at the end of the
            // handler, so the line appears only after the update check and update have finished.
            Loaded += async (s, e) =>
            {
                var results = $"Unix time {Common.UnixTimeNow()}, MAC {SystemHelper.GetMacAddress()}";
                results += $", online {Common.CheckInternetConnection(2)}";
                // Pages of Documents\menu.pdf as Documents\pages\pdf001.jpg, ...
                var documents = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Documents");
                PDFs.GenerateImageFromPdf(Path.Combine(documents, "menu.pdf"), Path.Combine(documents, "pages") + Path.DirectorySeparatorChar);
                try
                {
                    // Release folder from the setting UpdateURL, installs under Updates\LibraryExample.
                    var root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updates");
                    // The update is applied only after the check has been awaited. If either step
                    // throws, the exception message is added in place of the update result, and
                    // the lines after the catch still run.
                    results += $", update available {await AutoUpdaterUtils.CheckUpdate("LibraryExample", root)}";
                    await AutoUpdaterUtils.AutoUpdate("LibraryExample", root);
                }
                catch (Exception ex)
                {
                    results += $", update check failed: {ex.Message}";
                }
                HelperResults.Text = results;
                // The first weather refresh runs after the helper results are shown, for a fixed
                // location in widget mode.
                RefreshWeather(new WeatherUpdateParameters { Location = "lyon", Mode = EWeatherMode.Widget });
            };
        }

        /// <summary>
        /// The gallery shows the files of the Media folder (favicon.png when there is none), the
        /// documents list the PDFs of the Documents folder. A zoom shows the picture in a window,
        /// an opened document becomes page pictures.
        /// </summary>
        private void ShowProductSheet()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            // A missing Media folder gives an empty array, and an empty gallery falls back to
            // favicon.png. An empty folder, for example, gives one item.
            var media = Directory.Exists(Path.Combine(folder, "Media")) ? Directory.GetFiles(Path.Combine(folder, "Media")) : new string[0];
            if (media.Length == 0)
                media = new[] { Path.Combine(folder, "favicon.png") };
            // Only files ending in .pdf in the Documents folder are listed; a missing folder gives
            // an empty list.
            var documents = Directory.Exists(Path.Combine(folder, "Documents")) ? Directory.GetFiles(Path.Combine(folder, "Documents"), "*.pdf") : new string[0];

            // The gallery and the PDF view model get the same aggregator, so the one subscription
            // below receives the requests of both.
            var events = new EventAggregator();
            var gallery = new GalleryViewModel(media.Select(f => new MediaModel { MediaPath = f }).ToList());
            gallery.SetEventAggregator(events);
            GalleryTab.DataContext = gallery;
            var pdf = new PdfViewModel(documents.Select(f => new MediaModel { MediaPath = f }).ToList());
            pdf.SetEventAggregator(events);
            DocumentsTab.DataContext = pdf;
            Information.DataContext = new InformationViewModel { Text = string.Join("\n\n", Enumerable.Repeat("Drag this text up and down to scroll it: the information panel follows the finger.", 30)) };

            events.GetEvent<DisplayImageEvent>().Subscribe(args =>
            {
                // Sender tells which view model raised the request: documents are rendered into
                // pages, and everything else is shown as a picture.
                if (args.Sender is PdfViewModel)
                {
                    // The pages folder is named after the document, beside it. For example,
                    // Documents\menu.pdf gives Documents\menu\, with a trailing separator as in
                    // the Loaded call.
                    var pages = Path.Combine(Path.GetDirectoryName(args.Media.MediaPath), Path.GetFileNameWithoutExtension(args.Media.MediaPath)) + Path.DirectorySeparatorChar;
                    PDFs.GenerateImageFromPdf(args.Media.MediaPath, pages);
                    // The page count is the number of pdf*.jpg files in that folder after
                    // rendering.
                    HelperResults.Text = $"{args.Media.MediaPath}: {Directory.GetFiles(pages, "pdf*.jpg").Length} pages in {pages}";
                }
                else
                {
                    // new Uri needs an absolute path. Directory.GetFiles on the absolute
                    // BaseDirectory gives one. Owner ties the picture window to the main window.
                    new Window { Title = args.Media.MediaPath, Content = new Image { Source = new BitmapImage(new Uri(args.Media.MediaPath)) }, Owner = this }.Show();
                }
            });
        }

        /// <summary>
        /// Any exception from UpdateModule is shown in HelperResults instead of reaching the
        /// caller.
        /// </summary>
        private void RefreshWeather(WeatherUpdateParameters parameters)
        {
            try
            {
                _weather.UpdateModule(parameters);
            }
            catch (Exception ex)
            {
                HelperResults.Text = $"Weather: {ex.Message}";
            }
        }

        private void OnRefresh(object sender, RoutedEventArgs e)
        {
            // Passes null instead of the parameters used for the first refresh.
            RefreshWeather(null);
        }

        private void OnLanguage(object sender, RoutedEventArgs e)
        {
            // Toggles the language: a French locale switches to en-US, and any other locale,
            // English included, switches to fr-FR.
            ResourceManagerService.ChangeLocale(ResourceManagerService.CurrentLocale.TwoLetterISOLanguageName == "fr" ? "en-US" : "fr-FR");
        }
    }
}
