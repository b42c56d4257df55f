using System.Windows;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Prism.Mef.Modularity;
using Prism.Modularity;
using Prism.Regions;

namespace Norbezo.VirtualKeyboard
{
    /// <summary>
    /// Module initialization.
    /// </summary>
    [ModuleExport(typeof(VirtualKeyBoardModule))]
    public class VirtualKeyBoardModule : IModule
    {
        #region Properties
        /// <summary>
        /// Region Manager.
        /// </summary>
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// MEF Composition Container.
        /// </summary>
        private readonly CompositionContainer _container;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="regionManager">Region Manager</param>
        /// <param name="container">MEF Composition Container</param>
        [ImportingConstructor]
        public VirtualKeyBoardModule(IRegionManager regionManager, CompositionContainer container)
        {
            // Both dependencies are supplied by MEF through the importing constructor; the host's
            // Prism bootstrapper composes the module before calling Initialize. The stored
            // references are not read anywhere in this class, so Initialize currently registers no
            // views and no exports.
            this._regionManager = regionManager;
            // The container is kept so later setup can resolve or add parts without a second
            // composition.
            this._container = container;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialization of the module.
        /// </summary>
        public void Initialize()
        {
            
        }
        #endregion
    }
}
