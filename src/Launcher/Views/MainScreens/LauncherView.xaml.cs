using System.ComponentModel;
using System.Windows;
using Launcher.ViewModels.MainScreens;
using Norbezo.Models;

namespace Launcher.Views.MainScreens
{
    /// <summary>
    /// The launcher screen: the categories, one carousel each. Only the current category is
    /// selected, and a CategoryView takes drags and taps only while its category is selected.
    /// </summary>
    public partial class LauncherView
    {
        public LauncherView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public LauncherViewModel ViewModel
        {
            get { return DataContext as LauncherViewModel; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel.CategoryNavigationRequested += OnCategoryNavigationRequested;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            SelectCurrentCategory();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.CategoryNavigationRequested -= OnCategoryNavigationRequested;
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        /// <summary>
        /// Up goes to the previous category, Down to the next, round the list.
        /// </summary>
        private void OnCategoryNavigationRequested(object sender, EDirection direction)
        {
            var count = ViewModel.Categories.Count;
            if (count == 0)
                return;
            var step = direction == EDirection.Up ? -1 : 1;
            ViewModel.CurrentCategory = ViewModel.Categories[(ViewModel.Categories.IndexOf(ViewModel.CurrentCategory) + step + count) % count];
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentCategory")
                SelectCurrentCategory();
        }

        private void SelectCurrentCategory()
        {
            foreach (var category in ViewModel.Categories)
            {
                category.SelectionState = category == ViewModel.CurrentCategory ? ESelectionState.Selected : ESelectionState.Normal;
            }
            if (ViewModel.CurrentCategory != null)
                CategoriesList.ScrollIntoView(ViewModel.CurrentCategory);
        }
    }
}
