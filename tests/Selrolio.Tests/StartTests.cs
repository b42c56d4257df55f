using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using Prism.Events;
using Prism.Mef;
using Prism.Regions;
using Selrolio.Core;
using Selrolio.Core.ViewModels.User;
using Selrolio.Data.Configuration.Models;
using Selrolio.Data.Navigation.Contracts;
using Selrolio.Data.Printing.Contracts;
using Selrolio.Data.Printing.Models;
using Selrolio.Data.Utils;
using Xunit;

namespace Selrolio.Tests
{
    /// <summary>
    /// The bootstrapper's run over the assemblies Bootsrapper.ConfigureAggregateCatalog adds (the
    /// exe holds only the Shell window). Mono cannot load the WPF controls and converters, nor the
    /// receipt printer (System.Printing), so those types are left out and a printer is composed in.
    /// </summary>
    public class StartTests
    {
        private class Printer : IPrinter
        {
            public bool PrintReceipt(PrintingArgs info) => true;
        }

        private class CatalogBootstrapper : MefBootstrapper
        {
            public CompositionContainer Composed => Container;

            protected override void ConfigureAggregateCatalog()
            {
                foreach (var assembly in new[] { typeof(Prism.Bootstrapper).Assembly, typeof(MainScreenViewModel).Assembly, typeof(Selrolio.Data.Configuration.Domain.Category).Assembly })
                {
                    AggregateCatalog.Catalogs.Add(new TypeCatalog(LoadableTypes(assembly)));
                }
            }

            protected override DependencyObject CreateShell() => null;
        }

        internal static Type[] LoadableTypes(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types.Where(t =>
            {
                try { return new TypeCatalog(t).Parts.Sum(p => p.ExportDefinitions.Count() + p.ImportDefinitions.Count()) >= 0; }
                catch (Exception) { return false; }
            }).ToArray();
        }

        [Fact]
        public void ShellPartsCompose()
        {
            var bootstrapper = new CatalogBootstrapper();
            bootstrapper.Run();
            var container = bootstrapper.Composed;
            container.ComposeExportedValue<IPrinter>(new Printer());

            // MainScreenViewModel(ExportFactory<IUserModel>, IEventAggregator, IPrinter): MEF
            // offers it only when every import down to the zone's pages and popups is met.
            Assert.Single(container.GetExports<MainScreenViewModel>());
            Assert.Single(container.GetExports<IUserModel>());
            Assert.Same(container.GetExportedValue<IEventAggregator>(), container.GetExportedValue<IEventAggregator>());
            Assert.Single(container.GetExports<IRegionManager>());
            var pages = container.GetExports<IMenuPage, IPageMetadata>().Select(p => p.Metadata.Name).OrderBy(n => n);
            Assert.Equal(new[] { "About", "ExternalWebApp", "ItemDetails", "ItemsList", "MenuHome", "MenusPage", "SummaryValidation" }, pages);
        }

        [Fact]
        public void ZoneLoadsWithoutAds()
        {
            // An empty ads table leaves the zone with no ad instead of failing its Load.
            var zone = (UserZoneViewModel)FormatterServices.GetUninitializedObject(typeof(UserZoneViewModel));
            zone.Ads = new System.Collections.Generic.List<AdsModel>();
            Assert.Null(zone.SelectRandomAd());
        }

        [Fact]
        public void RepairLeavesNoDatabaseNorDownloadedFile()
        {
            // The splash's data folder in a temporary folder; after emptying it, Repair runs the
            // decision tree again, which needs Application.Current (not on Mono).
            var folder = Path.Combine(Path.GetTempPath(), "selrolio-repair-" + Guid.NewGuid()) + "/";
            var splash = (SplashScreenViewModel)FormatterServices.GetUninitializedObject(typeof(SplashScreenViewModel));
            typeof(SplashScreenViewModel).GetField("DataFolderPath").SetValue(splash, folder);
            splash.LicenseKey = "KEY-1";
            Directory.CreateDirectory(folder + "Temp");
            File.WriteAllText(folder + "pub.jpg", "");
            DataBase.SetPath(folder + "Selrolio.sdf");
            using (var c = DataBase.CurrentDataBase) c.Database.Create();

            Record.Exception(() => typeof(SplashScreenViewModel).GetMethod("Repair", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(splash, null));
            Assert.Empty(Directory.GetFileSystemEntries(folder));
            Directory.Delete(folder);
        }
    }
}
