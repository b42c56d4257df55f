/*
 * Builds the MEF container from four assemblies' catalogs and resolves the exported Shell as the
 * main window. Once that window is assigned it raises Initialized, which App uses to show it.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Windows;
using Prism.Events;
using Prism.Mef;
using Shell = Selrolio.Shell;

namespace Selrolio
{
	public class Bootsrapper : MefBootstrapper
	{
		public event EventHandler Initialized;

		/// <summary>
		/// Invokes handlers only when at least one is subscribed.
		/// </summary>
		protected virtual void OnInitialized()
		{
			// ReSharper disable once UseNullPropagation
			if (Initialized != null)
				Initialized(this, new EventArgs());
		}

		protected override DependencyObject CreateShell()
		{
			return Container.GetExportedValue<Shell>();
		}

		protected override void InitializeShell()
		{
			base.InitializeShell();
			Application.Current.MainWindow = (Window)Shell;
			// Raised only after MainWindow is set, because the handler in App calls
			// Current.MainWindow.Show().
			OnInitialized();
		}

		protected override CompositionContainer CreateContainer()
		{
			CompositionContainer container = base.CreateContainer();
			// Exports the container itself so Shell's importing constructor can receive the
			// CompositionContainer.
			AttributedModelServices.ComposeExportedValue(container, container);
			return container;
		}

		protected override void ConfigureAggregateCatalog()
		{
			AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Prism.Bootstrapper).Assembly));
			AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Shell).Assembly));
			AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Selrolio.Core.MainScreen).Assembly));
			AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Selrolio.Data.Configuration.Domain.Category).Assembly));
		}
	}
}
