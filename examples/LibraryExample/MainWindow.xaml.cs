using System;
using System.IO;
using System.Windows;
using Norbezo.Utils;

namespace LibraryExample
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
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
                    results += $", update available {await AutoUpdaterUtils.CheckUpdate("LibraryExample", root)}";
                    await AutoUpdaterUtils.AutoUpdate("LibraryExample", root);
                }
                catch (Exception ex)
                {
                    results += $", update check failed: {ex.Message}";
                }
                HelperResults.Text = results;
            };
        }
    }
}
