/*
 * A Prism module exported through MEF so the module catalog can discover it. MEF builds it and
 * passes in the region manager and the composition container.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Prism.Mef.Modularity;
using Prism.Modularity;
using Prism.Regions;
using System.ComponentModel.Composition.Hosting;

namespace Bellabex.Tools.VirtualKeyboard
{
    [ModuleExport(typeof(VirtualKeyBoardModule))]
    public class VirtualKeyBoardModule : IModule
    {
        private readonly IRegionManager _regionManager;
        private readonly CompositionContainer _container;

        /// <summary>
        /// Marks this constructor as the one MEF calls, injecting both arguments from its
        /// container.
        /// </summary>
        [ImportingConstructor]
        public VirtualKeyBoardModule(IRegionManager regionManager, CompositionContainer container)
        {
            _regionManager = regionManager;
            _container = container;
        }

        public void Initialize()
        {

        }
    }
}
