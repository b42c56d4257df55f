/*
 * Drives the main launcher screen. It holds the categories loaded from DataWrapper, tracks the
 * current category, and toggles every category between Line and Grid visual states. Navigation
 * depends on the state: in Line, application navigation goes to the current category; in Grid, it
 * is turned vertical and raised as a category navigation request for a listener. Load must run
 * before navigating, because CurrentCategory stays unset until Load finds at least one category.
 * Save, Load and state switches all fan out over the categories with Parallel.For.
 */
using Norbezo.Models;
using Norbezo.ViewModels;
using Launcher.Core.DataManagers;
using Launcher.Models;
using Resources = Launcher.Core.Resources.LocalizableStrings;
using Launcher.Views;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Launcher.ViewModels.MainScreens
{
    public class LauncherViewModel : BaseViewModel, IRegion
    {
        /// <summary>
        /// invokes when the visual state of launcher has been changed
        /// </summary>
        public event EventHandler VisualStateChanged;

        public event EventHandler<EDirection> CategoryNavigationRequested;

        private bool _isLine = true;

        public bool IsLine
        {
            get => _isLine;
            set
            {
                _isLine = value;
                OnPropertyChanged(nameof(IsLine));
            }
        }

        private ObservableCollection<CategoryViewModel> _categories;

        public ObservableCollection<CategoryViewModel> Categories
        {
            get => _categories;
            set
            {
                _categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }

        private CategoryViewModel _currentCategory;

        public CategoryViewModel CurrentCategory
        {
            get => _currentCategory;
            set
            {
                _currentCategory = value;
                OnPropertyChanged(nameof(CurrentCategory));
            }
        }

        private Thickness _visualStateMargin;

        public Thickness VisualStateMargin
        {
            get => _visualStateMargin;
            set
            {
                _visualStateMargin = value;
                OnPropertyChanged(nameof(VisualStateMargin));
            }
        }

        private EVisualState _visualState;

        public EVisualState VisualState
        {
            get => _visualState;
            set
            {
                _visualState = value;
                OnPropertyChanged(nameof(VisualState));
            }
        }

        private string _launcherLogo;

        public string LauncherLogo
        {
            get => _launcherLogo;
            set
            {
                _launcherLogo = value;
                OnPropertyChanged(nameof(LauncherLogo));
            }
        }

        public ICommand CategoryNavigationCommand { get; set; }

        public ICommand ApplicationNavigationCommand { get; set; }

        public ICommand SwitchingViewCommand { get; set; }
        

        public LauncherViewModel()
        {
            Categories = new ObservableCollection<CategoryViewModel>();

           SwitchingViewCommand = new DelegateCommand(OnSwitch);
           ApplicationNavigationCommand = new DelegateCommand<EDirection?>(OnApplicationNavigation);
           CategoryNavigationCommand = new DelegateCommand<EDirection?>(OnCategoryNavigation);
        }

        private void OnCategoryNavigation(EDirection? direction)
        {
            // A null command parameter makes direction.Value throw InvalidOperationException.
            CategoryNavigationRequested?.Invoke(this, direction.Value);
        }

        private void OnApplicationNavigation(EDirection? direction)
        {
            if (VisualState == EVisualState.Line)
            {
                // Needs CurrentCategory, which is set only by Load when at least one category
                // exists.
                CurrentCategory.OnApplicationNavigation(direction.Value);
            }
            else
            {
                // In Grid state the direction goes through ToVertical and is raised as a category
                // request instead of moving within a category.
                CategoryNavigationRequested?.Invoke(this, direction.Value.ToVertical());
            }
        }
        

        private void OnSwitch()
        {
            
            SwitchVisualState();
        }

        public void Save()
        {
            // Categories save concurrently on thread-pool threads in no fixed order. Parallel.For
            // returns only when all have finished.
            Parallel.For(0, Categories.Count, index =>
            {
                Categories[index].Save();
            });
        }

        public void Load()
        {
            // Takes the shared collection from DataWrapper, the same source
            // ApplicationEditorViewModel.GetData reads.
            Categories = DataWrapper.CategoryViewModels;

            if (Categories != null&&Categories.Count>0)
            {
                // Self-assignment raises PropertyChanged for VisualState without changing its
                // value.
                VisualState = VisualState;

                // Each category is initialized and put into the current state in parallel. Since
                // Parallel.For blocks until all are done, VisualStateChanged fires only once every
                // category is ready.
                Parallel.For(0, Categories.Count, index =>
                {
                    var category = Categories[index];
                    category.Initialize();
                    category.SwitchToVisualState(VisualState);
                });

                VisualStateChanged?.Invoke(this, new EventArgs());
                // The first category becomes current. With a null or empty collection,
                // CurrentCategory keeps its previous value.
                CurrentCategory = Categories[0];
            }

            // The logo is read from GlobalSettings even when there are no categories.
            LauncherLogo = GlobalSettings.Instance.LogoPath;
        }   

        public void SwitchVisualState()
        {
            // Line switches to Grid with 5-unit side margins; any other state switches to Line
            // with 35-unit margins.
            if (VisualState == EVisualState.Line)
            {
                IsLine = false;
                VisualState = EVisualState.Grid;

                Parallel.For(0, Categories.Count, index =>
                {
                    Categories[index].SwitchToVisualState(EVisualState.Grid);
                });

                VisualStateMargin = new Thickness(5, 0, 5, 0);
            }
            else
            {
                IsLine = true;
                VisualState = EVisualState.Line;

                Parallel.For(0, Categories.Count, index =>
                {
                    Categories[index].SwitchToVisualState(EVisualState.Line);
                });

                VisualStateMargin = new Thickness(35, 0, 35, 0);
            }

            VisualStateChanged?.Invoke(this, new EventArgs());
            System.Console.WriteLine(System.GC.GetTotalMemory(false));
        }

        public void OnClose()
        {

        }
    }
}
