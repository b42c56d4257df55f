/*
 * Backs the editor for a single launcher application. It picks the picture and executable files,
 * moves the application between categories, validates and saves it, and deletes it after
 * confirmation. GetData fills Categories from DataWrapper and Unload clears Categories,
 * CurrentApplication and SelectedCategory again. Saving publishes a timed popup through
 * LauncherAggregator rather than showing a dialog. Delete and exit both end the edit by setting
 * CurrentApplication to null, which raises the change notification for the view.
 */
using System;
using Launcher.Core.DataManagers;
using Norbezo.Models;
using Norbezo.UiElements;
using Norbezo.ViewModels;
using Launcher.Core.Events;
using Launcher.Core.Helpers;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Prism.Commands;
using Microsoft.Win32;
using System.Windows.Threading;
using Launcher.Core.Resources;
using Launcher.ViewModels;

namespace Launcher.Core.ViewModels.UiElements
{
    public class ApplicationEditorViewModel : BaseViewModel
    {
        #region Fields

        private CategoryViewModel _selectedCategory;
        private ApplicationViewModel _currentApplication;
        private ObservableCollection<CategoryViewModel> _categories;
        /// <summary>
        /// Each NotFilled flag is set by OnSave after a failed validation and marks one empty field
        /// for the view; none of them is cleared in this class.
        /// </summary>
        private bool _nameNotFilled;
        private bool _pictureNotFilled;
        private bool _descrNotFilled;
        private bool _picNotFilled;
        private bool _exeNotFilled;

        #endregion

        #region Accessors

        public CategoryViewModel SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value;
                OnPropertyChanged("SelectedCategory");
            }
        }

        public ApplicationViewModel CurrentApplication
        {
            get { return _currentApplication; }
            set
            {
                _currentApplication = value;
                OnPropertyChanged("CurrentApplication");
            }
        }

        public ObservableCollection<CategoryViewModel> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                OnPropertyChanged("Categories");
            }
        }

        public bool NameNotFilled
        {
            get { return _nameNotFilled; }
            set
            {
                _nameNotFilled = value;
                OnPropertyChanged("NameNotFilled");
            }
        }

        public bool PictureNotFilled
        {
            get { return _pictureNotFilled; }
            set
            {
                _pictureNotFilled = value;
                OnPropertyChanged("PictureNotFilled");
            }
        }

        public bool DescrNotFilled
        {
            get { return _descrNotFilled; }
            set
            {
                _descrNotFilled = value;
                OnPropertyChanged("DescrNotFilled");
            }
        }

        public bool PicNotFilled
        {
            get { return _picNotFilled; }
            set
            {
                _picNotFilled = value;
                OnPropertyChanged("PicNotFilled");
            }
        }

        public bool ExeNotFilled
        {
            get { return _exeNotFilled; }
            set
            {
                _exeNotFilled = value;
                OnPropertyChanged("ExeNotFilled");
            }
        }

        #endregion

        #region Commands

        public ICommand SelectPictureCommand { get; set; }
        public ICommand SelectExeCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand ExitCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand CategoryChangedCommand { get; set; }

        #endregion
        
        #region Constructor

        public ApplicationEditorViewModel()
        {
            SelectPictureCommand = new DelegateCommand<object>(OnSelectPicture);
            SelectExeCommand = new DelegateCommand(OnSelectExe);
            SaveCommand = new DelegateCommand(OnSave);
            ExitCommand = new DelegateCommand(OnExit);
            DeleteCommand = new DelegateCommand(OnDelete);
            CategoryChangedCommand = new DelegateCommand(OnCategoryChanged);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Deletes only after the user answers Yes; the deletion itself is done by DataWrapper.
        /// </summary>
        private void OnDelete()
        {
            if (DymMessageBox.Show(LocalizableStrings.MessageBox_Application, LocalizableStrings.MessageBox_Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                DataWrapper.DeleteApplication(CurrentApplication);
                CurrentApplication = null;
            }
        }

        private void OnExit()
        {
            CurrentApplication = null;
        }

        /// <summary>
        /// Moves CurrentApplication from the category that holds it to SelectedCategory. If no
        /// category holds the application, or it is already in the selected one, nothing changes.
        /// </summary>
        private void OnCategoryChanged()
        {
            CategoryViewModel oldCate = null;
            if (Categories == null || SelectedCategory == null) return;

            // Stops at the first category that contains the application, so only that one is moved
            // from.
            foreach (var categoryViewModel in Categories)
            {
                if (categoryViewModel.Applications.Contains(CurrentApplication))
                {
                    oldCate = categoryViewModel;
                    break;
                }
            }

            if (oldCate != null && oldCate != SelectedCategory)
            {
                // The category collections are bound to the UI, so they are changed on the
                // dispatcher thread; removing before adding keeps the application in exactly one
                // of the two.
                Application.Current.Dispatcher.Invoke(() =>
                                                      {
                                                          var app = CurrentApplication;
                                                          var newCate = SelectedCategory;

                                                          oldCate.Applications.Remove(app);
                                                          newCate.Applications.Add(app);
                                                      });
            }
        }

        /// <summary>
        /// Starts from a dark translucent brush and the message that CanSave returns, and switches
        /// to a green brush and the success text when the check passes.
        /// </summary>
        private void OnSave()
        {
            SolidColorBrush brush = (SolidColorBrush)(new BrushConverter().ConvertFrom("#99000000"));
            string message;

            if (SaveHelper.CanSave(CurrentApplication, out message))
            {
                brush = (SolidColorBrush)(new BrushConverter().ConvertFrom("#99a2be4b"));
                message = LocalizableStrings.AppSave_Success;
            }
            else
            {
                // This branch reads CurrentApplication.Model, so it needs a non-null
                // CurrentApplication. Each flag is true when its field is null or empty.
                PicNotFilled = string.IsNullOrEmpty(CurrentApplication.Model.PictureLinePath);
                NameNotFilled = string.IsNullOrEmpty(CurrentApplication.Model.Name);
                DescrNotFilled = string.IsNullOrEmpty(CurrentApplication.Model.Description);
                ExeNotFilled = string.IsNullOrEmpty(CurrentApplication.Model.AppPath);
            }

            // The popup is published both on success and on failure, with an active time of 5.
            LauncherAggregator.Instance.GetEvent<PopupEvent>().Publish(new PopupEventArgs()
            {
                Message = message,
                Background = brush,
                ActiveTime = 5
            });
        }

        /// <summary>
        /// The command parameter selects which picture is set: "Line" sets the list picture and
        /// "Grid" the grid picture. Any other value, or a null CurrentApplication, leaves the model
        /// unchanged.
        /// </summary>
        private void OnSelectPicture(object obj)
        {
            var target = obj as string;

            var dialog = new OpenFileDialog
            {
                DefaultExt = ".jpg",
                Filter = "Image files (*.jpg,*.jpeg,*.png,*.bmp)|*.jpg;*.jpeg;*.png;*.bmp|All files (*.*)|*.*"
            };

            var dialogResult = dialog.ShowDialog();
            if (dialogResult == true)
            {
                if (CurrentApplication != null)
                {
                    switch (target)
                    {
                        case "Line":
                            CurrentApplication.Model.PictureLinePath = dialog.FileName;
                            break;
                        case "Grid":
                            CurrentApplication.Model.PictureGridPath = dialog.FileName;
                            break;
                    }
                }
            }

            // Keyboard focus is cleared after the dialog closes, whether or not a file was chosen,
            // and is queued at Render priority rather than run at once.
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Render,
                new Action(System.Windows.Input.Keyboard.ClearFocus));
        }

        /// <summary>
        /// Accepts .exe and .lnk files by default; the chosen path is stored only when an
        /// application is being edited.
        /// </summary>
        private void OnSelectExe()
        {
            var dialog = new OpenFileDialog
            {
                DefaultExt = ".exe",
                Filter = "Executable files (*.exe;*.lnk)|*.exe;*.lnk|All files (*.*)|*.*"
            };

            var dialogResult = dialog.ShowDialog();
            if (dialogResult == true)
            {
                if (CurrentApplication != null)
                {
                    CurrentApplication.Model.AppPath = dialog.FileName;
                }
            }
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Render,
                new Action(System.Windows.Input.Keyboard.ClearFocus));
        }

        /// <summary>
        /// Takes the same collection that DataWrapper holds, so category moves made here show
        /// wherever that collection is used.
        /// </summary>
        public void GetData()
        {
            Categories = DataWrapper.CategoryViewModels;
        }

        public void Unload()
        {
            Categories = null;
            CurrentApplication = null;
            SelectedCategory = null;
        }

        #endregion
    }
}
