/*
 * Backs the settings screen where categories and their applications are edited. GetData takes the
 * category view models from DataWrapper, hooks their button events, initializes them and selects
 * the first one by running its touch command. Touching a category resets every category button,
 * moves the application event handlers from the old category to the new one, and clears the
 * editor's selection. Touching an application hands it to EditorViewModel. Adding is capped by the
 * limits in DataWrapper.LauncherRights, and UnLoad detaches the handlers and drops Categories, so
 * GetData must run again before the commands are used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Norbezo.Models;
using Norbezo.ViewModels;
using Launcher.Core.DataManagers;
using Launcher.Models;
using Resources = Launcher.Core.Resources.LocalizableStrings;
using Launcher.ViewModels.UiElements;
using Launcher.ViewModels.UiElements.Buttons;
using Norbezo.UiElements;
using Prism.Commands;

namespace Launcher.ViewModels.MainScreens
{
    public class ApplicationSettingViewModel : BaseViewModel, IRegion
    {
        #region Properties

        public TabButtonViewModel TabButton
        {
            get
            {
                return _tabButton;
            }
            set
            {
                _tabButton = value;
                OnPropertyChanged("TabButton");
            }
        }

        public string NewCategoryName
        {
            get
            {
                return _newCategoryName;
            }
            set
            {
                _newCategoryName = value;
                OnPropertyChanged("NewCategoryName");
            }
        }

        /// <summary>
        /// Flipped by EditNameCommand on each execution.
        /// </summary>
        public bool IsNameEditable
        {
            get
            {
                return _isNameEditable;
            }
            set
            {
                _isNameEditable = value;
                OnPropertyChanged("IsNameEditable");
            }
        }

        /// <summary>
        /// Set by OnCategoryButtonTouched and cleared by OnDeleteAll. OnAddApplication, OnDeleteAll
        /// and RefreshEditor read it without a null check, so a category must be selected first.
        /// </summary>
        public CategoryViewModel CurrentCategory
        {
            get
            {
                return _currentCategory;
            }
            set
            {
                _currentCategory = value;
                OnPropertyChanged("CurrentCategory");
            }
        }

        public ApplicationEditorViewModel EditorViewModel
        {
            get
            {
                return _editorViewModel;
            }
            set
            {
                _editorViewModel = value;
                OnPropertyChanged("EditorViewModel");
            }
        }

        public ObservableCollection<CategoryViewModel> Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                _categories = value;
                OnPropertyChanged("Categories");
            }
        }

        public ICommand AddCategoryCommand { get; set; }

        public ICommand EditNameCommand { get; set; }

        public ICommand AddApplicationCommand { get; set; }

        public ICommand DeleteAllCommand { get; set; }

        #endregion

        #region Fields

        private TabButtonViewModel _tabButton;
        private string _newCategoryName;
        private bool _isNameEditable;
        private CategoryViewModel _currentCategory;
        private ApplicationEditorViewModel _editorViewModel;
        private ObservableCollection<CategoryViewModel> _categories;
        #endregion

        #region Constructor

        public ApplicationSettingViewModel()
        {
            TabButton = new TabButtonViewModel();
            AddCategoryCommand = new DelegateCommand(OnAddCategory);
            EditNameCommand = new DelegateCommand(OnEditName);
            AddApplicationCommand = new DelegateCommand(OnAddApplication);
            DeleteAllCommand = new DelegateCommand(OnDeleteAll);

            EditorViewModel = new ApplicationEditorViewModel();
        }

        private void OnDeleteAll()
        {
            // Only Yes deletes anything; any other answer leaves the category untouched.
            MessageBoxResult result = DymMessageBox.Show(Resources.MessageBox_Categorie, Resources.MessageBox_Title, MessageBoxButton.YesNo);

            if (result == MessageBoxResult.Yes)
            {
                // Each pass takes Applications[0] and deletes and disposes it; nothing in this
                // body removes it from the list, so the loop ends only when those calls empty
                // Applications.
                while (CurrentCategory.Applications.Count > 0)
                {
                    var currentApp = CurrentCategory.Applications[0];
                    DataWrapper.DeleteApplication(CurrentCategory, currentApp);
                    currentApp.Dispose();
                }

                EditorViewModel.CurrentApplication = null;
                CurrentCategory.Applications.Clear();
                Categories.Remove(CurrentCategory);

                // The first remaining category is selected through its touch command, the same
                // path as a tap; with none left, CurrentCategory is cleared.
                if (Categories.Count > 0)
                {
                    Categories[0].ButtonViewModel.TouchCommand.Execute(null);
                }
                else
                {
                    CurrentCategory = null;
                }
            }
        }

        private void OnAddApplication()
        {
            // The cap comes from the rights stored by the account screen. For example, with
            // ProgramLimit 10 and 10 applications nothing is added, but focus is still cleared
            // below.
            if (CurrentCategory.Applications.Count < DataWrapper.LauncherRights.RightDetail.ProgramLimit)
            {
                var newApp = new ApplicationViewModel();
                // The folder name comes from the current time to the millisecond, e.g.
                // 20240102030405123, so two additions within one second get different names.
                newApp.Model.NameFolder = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                // Order matters here: the application is added and its events hooked first, then
                // it is initialized. Its touch command then selects it in the editor through
                // OnApplicationButtonTouched.
                CurrentCategory.Applications.Add(newApp);
                newApp.ButtonViewModel.TouchEvent += OnApplicationButtonTouched;
                newApp.DeleteEvent += OnAppDeleted;
                newApp.Initialize();
                newApp.ButtonViewModel.TouchCommand.Execute(null);
            }
            // Keyboard focus is cleared at Render priority, after the current work on the
            // dispatcher, whether or not an application was added.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(Keyboard.ClearFocus));
        }
        #endregion

        /// <summary>
        /// Returns at once if already unloaded. Afterwards Categories is null, so GetData must run
        /// before the commands are used again.
        /// </summary>
        public void UnLoad()
        {
            if (Categories == null)
            {
                return;
            }
            EditorViewModel.Unload();
            // Removes every handler that GetData, OnCategoryButtonTouched and the add commands
            // attach, one category per parallel iteration.
            Parallel.For(0, Categories.Count, index =>
            {
                var categoryViewModel = Categories[index];
                for (int i = 0; i < categoryViewModel.Applications.Count; i++)
                {
                    categoryViewModel.Applications[i].ButtonViewModel.TouchEvent -= OnApplicationButtonTouched;
                    categoryViewModel.Applications[i].DeleteEvent -= OnAppDeleted;
                }
                categoryViewModel.ButtonViewModel.TouchEvent -= OnCategoryButtonTouched;
            });
            Categories = null;
        }

        /// <summary>
        /// A sender that is not an ApplicationViewModel is ignored; otherwise the deleted
        /// application stops routing events to this screen.
        /// </summary>
        private void OnAppDeleted(object sender, EventArgs e)
        {
            var appVm = sender as ApplicationViewModel;
            if (appVm != null)
            {
                appVm.ButtonViewModel.TouchEvent -= OnApplicationButtonTouched;
                appVm.DeleteEvent -= OnAppDeleted;
            }
        }

        #region Methods

        private void OnEditName()
        {
            IsNameEditable = !IsNameEditable;
        }

        public void GetData()
        {
            // Categories holds whatever DataWrapper.CategoryViewModels returns, and a null result
            // leaves the screen empty.
            Categories = DataWrapper.CategoryViewModels;
            if (Categories != null)
            {
                // Each category is hooked and then initialized; because Initialize runs once per
                // category, repeated loads do not reinitialize them.
                Parallel.For(0, Categories.Count, index =>
                {
                    var categoryViewModel = Categories[index];
                    categoryViewModel.ButtonViewModel.TouchEvent += OnCategoryButtonTouched;
                    categoryViewModel.Initialize();
                });
                 
                // The editor is cleared before it reloads, and only then is the first category
                // selected.
                EditorViewModel.CurrentApplication = null;
                EditorViewModel.GetData();

                if (Categories.Count > 0)
                {
                    Categories[0].ButtonViewModel.TouchCommand.Execute(null);
                }
            }
        }

        private void OnCategoryButtonTouched(object sender, EventArgs e)
        {
            Parallel.For(0, Categories.Count, index =>
            {
                Categories[index].ButtonViewModel.ButtonState = EButtonState.Normal;
            });

            // The old category's applications are unhooked before CurrentCategory changes, so only
            // the selected category's applications reach this screen.
            if (CurrentCategory != null)
            {
                Parallel.For(0, CurrentCategory.Applications.Count, index =>
                {
                    var application = CurrentCategory.Applications[index];
                    application.ButtonViewModel.TouchEvent -= OnApplicationButtonTouched;
                    application.DeleteEvent -= OnAppDeleted;
                });
            }

            // A sender of another type returns here after the unhooking above, leaving the old
            // CurrentCategory with no application handlers.
            var button = sender as ListButtonViewModel;
            if (button == null)
            {
                return;
            }
            // The category is matched by reference to the touched button.
            CurrentCategory = Categories.FirstOrDefault(category => category.ButtonViewModel == sender);
            if (CurrentCategory == null)
            {
                return;
            }

            Parallel.For(0, CurrentCategory.Applications.Count, index =>
            {
                var application = CurrentCategory.Applications[index];
                application.ButtonViewModel.TouchEvent += OnApplicationButtonTouched;
                application.DeleteEvent += OnAppDeleted;
            });
            button.ButtonState = EButtonState.Blocked;
            
           
            // RefreshEditor runs while the editor still holds the previous application, so that
            // application's button goes back to Normal before the selection is cleared.
            RefreshEditor();
            EditorViewModel.CurrentApplication = null;
        }

        private void OnApplicationButtonTouched(object sender, EventArgs e)
        {
            // Resets the previous application's button before the new one is marked Blocked.
            RefreshEditor();

            var button = sender as ApplicationSettingButtonViewModel;
            if (button == null)
            {
                return;
            }
            // Matched by reference to the touched button. SelectedCategory is set even when no
            // application matches.
            EditorViewModel.CurrentApplication = CurrentCategory.Applications.FirstOrDefault(application => application.ButtonViewModel == sender);
            EditorViewModel.SelectedCategory = CurrentCategory;

            if (EditorViewModel.CurrentApplication == null)
            {
                return;
            } 
            EditorViewModel.CurrentApplication.ButtonViewModel.ButtonState = EButtonState.Blocked;
        }

        /// <summary>
        /// With no application selected, every application button in CurrentCategory is reset, so
        /// CurrentCategory must not be null.
        /// </summary>
        private void RefreshEditor()
        {
            if (EditorViewModel.CurrentApplication != null )
            {
                EditorViewModel.CurrentApplication.ButtonViewModel.ButtonState = EButtonState.Normal;
            }
            else
            {
                Parallel.For(0, CurrentCategory.Applications.Count, index =>
                {
                    CurrentCategory.Applications[index].ButtonViewModel.ButtonState = EButtonState.Normal;
                });
            }
        }

        private void OnAddCategory()
        {
            // For example, with CategoryLimit 5 and 5 categories nothing is added, but focus is
            // still cleared.
            if (Categories.Count < DataWrapper.LauncherRights.RightDetail.CategoryLimit)
            { 
                // An empty name falls back to NewCat_Name, and the field is emptied again once the
                // category is added.
                if (string.IsNullOrEmpty(NewCategoryName))
                {
                    NewCategoryName = Resources.NewCat_Name;
                }
                var newCategory = new CategoryViewModel();
                // Category ids come from the current time to the millisecond, so two categories
                // added within one second get different ids.
                newCategory.Model.CategoryId = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                newCategory.Model.Name = NewCategoryName;
                // Initialized before its handler is hooked and before it joins Categories; its
                // touch command then selects it as the current category.
                newCategory.Initialize();
                newCategory.ButtonViewModel.TouchEvent += OnCategoryButtonTouched;
                Categories.Add(newCategory);
                newCategory.ButtonViewModel.TouchCommand.Execute(null);
                NewCategoryName = "";
            }
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(Keyboard.ClearFocus));
        }
        #endregion
    }
}
