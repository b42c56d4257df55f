/*
 * Edits one application entry, CurrentApplication: its line and grid pictures and its executable
 * path. The entry can also be moved to another category, deleted, or dropped. GetData loads the
 * shared categories from DataWrapper, and Unload clears categories, application and selection.
 * Save asks the application's CanSave. On success it moves the application from its owning
 * category to SelectedCategory when they differ; on failure it sets the NotFilled flags that mark
 * empty fields. Either way a coloured popup is published through the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Norbezo.ViewModels;
using Launcher.Core.DataManagers;
using Launcher.Core.Events;
using Launcher.Models;
using Norbezo.UiElements;
using Prism.Commands;
using Microsoft.Win32;
using System.Windows.Media;
using Resources = Launcher.Core.Resources.LocalizableStrings;

namespace Launcher.ViewModels.UiElements
{
    public class ApplicationEditorViewModel: BaseViewModel
    {
        private CategoryViewModel _selectedCategory;

        public CategoryViewModel SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                OnPropertyChanged(nameof(SelectedCategory));
            }
        }

        private ApplicationViewModel _currentApplication;

        public ApplicationViewModel CurrentApplication
        {
            get => _currentApplication;
            set
            {
                _currentApplication = value;
                OnPropertyChanged(nameof(CurrentApplication));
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


        private bool _nameNotFilled;

        public bool NameNotFilled
        {
            get => _nameNotFilled;
            set
            {
                _nameNotFilled = value;
                OnPropertyChanged(nameof(NameNotFilled));
            }
        }

        private bool _pictureNotFilled;

        public bool PictureNotFilled
        {
            get => _pictureNotFilled;
            set
            {
                _pictureNotFilled = value;
                OnPropertyChanged(nameof(PictureNotFilled));
            }
        }


        private bool _descrNotFilled;

        public bool DescrNotFilled
        {
            get => _descrNotFilled;
            set
            {
                _descrNotFilled = value;
                OnPropertyChanged(nameof(DescrNotFilled));
            }
        }


        private bool _picNotFilled;

        public bool PicNotFilled
        {
            get => _picNotFilled;
            set
            {
                _picNotFilled = value;
                OnPropertyChanged(nameof(PicNotFilled));
            }
        }

        private bool _exeNotFilled;

        public bool ExeNotFilled
        {
            get => _exeNotFilled;
            set
            {
                _exeNotFilled = value;
                OnPropertyChanged(nameof(ExeNotFilled));
            }
        }



        public ICommand SelectPictureCommand { get; set; }
        public ICommand SelectExeCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand ExitCommand { get; set; }
        public ICommand DeleteCommand { get; set; }


        public ApplicationEditorViewModel()
        {
            SelectPictureCommand = new DelegateCommand<object>(OnSelectPicture);
            SelectExeCommand = new DelegateCommand(OnSelectExe);
            SaveCommand = new DelegateCommand(OnSave);
            ExitCommand = new DelegateCommand(OnExit);
            DeleteCommand = new DelegateCommand(OnDelete);
        }

        private void OnDelete()
        {

            // Deletion happens only when the user answers Yes. DataWrapper does the removal, then
            // the editor drops its reference.
            if (DymMessageBox.Show(Resources.MessageBox_Application, Resources.MessageBox_Title,MessageBoxButton.YesNo)==MessageBoxResult.Yes)
            {
                DataWrapper.DeleteApplication(CurrentApplication);
                CurrentApplication = null;
            }

        }

        private void OnExit()
        {
            // File pickers write straight into CurrentApplication.Model, so exiting does not undo
            // picture or executable changes already made.
            CurrentApplication = null;
        }

        private void OnSave()
        {
            

            string msg;
            var converter = new BrushConverter();
            // The failure colour is the default, and msg comes from CanSave.
            var solidColorBrush = (SolidColorBrush) converter.ConvertFrom("#99000000");
            if (CurrentApplication.CanSave(out msg))
            {
                // Finds the owning category by reference. Categories must already be loaded by
                // GetData.
                var currCategory = Categories.FirstOrDefault(
                    category => category.Applications.Any(
                        application => application == CurrentApplication));
                // Moves the application only if some category owns it and that category is not the
                // selection. This relies on SelectedCategory being set; an application owned by no
                // category is left where it is.
                if (currCategory != null && currCategory!=SelectedCategory)
                {
                    currCategory.Applications.Remove(CurrentApplication);
                    SelectedCategory.Applications.Add(CurrentApplication);
                }

                solidColorBrush = (SolidColorBrush) converter.ConvertFrom("#99a2be4b");
                msg = Resources.AppSave_Success;
            }
            else
            {
                // The flags are recomputed only on failure, so after a success they keep their
                // earlier values. The picture flag looks only at the line picture path.
                PicNotFilled = string.IsNullOrEmpty(CurrentApplication.Model.PictureLinePath);
                NameNotFilled = string.IsNullOrEmpty(CurrentApplication.Model.Name);
                DescrNotFilled = string.IsNullOrEmpty(CurrentApplication.Model.Description);
                ExeNotFilled = string.IsNullOrEmpty(CurrentApplication.Model.AppPath);
            }
            LauncherAggregator.Instance.GetEvent<PopupEvent>().Publish(new PopupEventArgs
            {
                Message = msg,
                Background = solidColorBrush,
                ActiveTime = 5
            });
        }

        private void OnSelectPicture(object parameter)
        {
            // "Line" or "Grid" selects which picture path is set. Other values, or null, leave
            // both unchanged.
            var pictureType = parameter as string;

            var ofd = new OpenFileDialog
            {
                DefaultExt = ".jpg",
                Filter =
                    "Image files (*.jpg,*.jpeg,*.png,*.bmp)|*.jpg;*.jpeg;*.png;*.bmp|All files (*.*)|*.*"
            };
            if ((ofd.ShowDialog() ?? false) == true)
            {
                // With no application being edited, the chosen file is discarded.
                if (CurrentApplication != null)
                {
                    switch (pictureType)
                    {
                        case "Line":
                            CurrentApplication.Model.PictureLinePath = ofd.FileName;
                            break;
                        case "Grid":
                            CurrentApplication.Model.PictureGridPath = ofd.FileName;
                            break;
                    }
                }
                
            }
            Application.Current.Dispatcher.BeginInvoke(
               System.Windows.Threading.DispatcherPriority.Render,
               new Action(System.Windows.Input.Keyboard.ClearFocus));
        }

        private void OnSelectExe()
        {
            // The filter offers .lnk shortcuts as well as .exe files, and AppPath takes whichever
            // is chosen.
            var ofd = new OpenFileDialog
            {
                DefaultExt = ".exe",
                Filter =
                    "Executable files (*.exe;*.lnk)|*.exe;*.lnk|All files (*.*)|*.*"
            };
            if ((ofd.ShowDialog() ?? false) == true)
            {
                if (CurrentApplication != null)
                {
                    CurrentApplication.Model.AppPath = ofd.FileName;
                }
            }
            Application.Current.Dispatcher.BeginInvoke(
               System.Windows.Threading.DispatcherPriority.Render,
               new Action(System.Windows.Input.Keyboard.ClearFocus));
        }

        public void GetData()
        {
            // Shares the collection from DataWrapper, so moves made in OnSave change the same
            // categories the launcher shows.
            Categories =DataWrapper.CategoryViewModels;
        }

        public void Unload()
        {
            // Clears all three references; GetData must run again before saving, because OnSave
            // searches Categories.
            Categories = null;
            CurrentApplication = null;
            SelectedCategory = null;
        }
    }
}
