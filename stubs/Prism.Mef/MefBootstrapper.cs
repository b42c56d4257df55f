// Stand-in for Prism 6 (Prism.Mef): a bootstrapper that composes the shell from MEF catalogs and
// offers the event aggregator and the region manager to the parts.
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Prism.Events;
using Prism.Regions;

namespace Prism.Mef
{
    public abstract class MefBootstrapper : Bootstrapper
    {
        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        public override void Run(bool runWithDefaultConfiguration)
        {
            AggregateCatalog = CreateAggregateCatalog();
            ConfigureAggregateCatalog();
            Container = CreateContainer();
            ConfigureContainer();
            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }
        }

        protected virtual AggregateCatalog CreateAggregateCatalog()
        {
            return new AggregateCatalog();
        }

        protected virtual void ConfigureAggregateCatalog()
        {
        }

        protected virtual CompositionContainer CreateContainer()
        {
            return new CompositionContainer(AggregateCatalog);
        }

        /// <summary>
        /// Adds the shared services the catalogs do not export themselves.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            if (!Container.GetExports<IEventAggregator>().Any())
            {
                Container.ComposeExportedValue<IEventAggregator>(new EventAggregator());
            }
            if (!Container.GetExports<IRegionManager>().Any())
            {
                Container.ComposeExportedValue<IRegionManager>(new RegionManager(type => Container.GetExports(type, null, null).First().Value));
            }
        }
    }
}
