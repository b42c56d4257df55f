using Norbezo.ViewModels;

namespace Launcher.Models
{
    /// <summary>
    /// A screen that shows one region at a time (the views pick the region's view by its type).
    /// </summary>
    public class Container : BaseViewModel
    {
        private IRegion _currentRegion;

        public IRegion CurrentRegion
        {
            get { return _currentRegion; }
            set
            {
                _currentRegion = value;
                OnPropertyChanged("CurrentRegion");
            }
        }
    }
}
