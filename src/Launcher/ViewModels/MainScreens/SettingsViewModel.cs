/*
 * Settings screen with a general tab and an application tab. Touch events from each tab's button
 * switch between them, and CurrentRegion tracks the tab on show. Closing first checks every
 * category and application in DataWrapper in parallel; if a check fails, a popup with its message
 * is published and nothing is saved. Otherwise a background task stores the language and
 * configuration, unloads the application tab, and disposes and clears all category view models. A
 * continuation on the UI thread then publishes a result popup, raises CloseSetting and clears
 * IsLoading.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using Norbezo.Models;
using Launcher.Core.DataManagers;
using Launcher.Core.Events;
using Launcher.Core.Resources;
using Launcher.Models;
using Prism.Commands;
using ThreadState = System.Threading.ThreadState;

namespace Launcher.ViewModels.MainScreens
{
    public class SettingsViewModel : Container, IRegion
    {
        #region Events
        /// <summary>
        /// Occurs when [close setting].
        /// </summary>
        public event EventHandler CloseSetting;
        #endregion

        #region Properties
        private GeneralSettingViewModel _generalSettingViewModel;
        /// <summary>
        /// Gets or sets the general setting view model.
        /// </summary>
        /// <value>
        /// The general setting view model.
        /// </value>
        public GeneralSettingViewModel GeneralSettingViewModel
        {
            get { return _generalSettingViewModel; }
            set
            {
                _generalSettingViewModel = value; 
                OnPropertyChanged("GeneralSettingViewModel");
            }
        }

        private ApplicationSettingViewModel _applicationSettingViewModel;
        /// <summary>
        /// Gets or sets the application setting view model.
        /// </summary>
        /// <value>
        /// The application setting view model.
        /// </value>
        public ApplicationSettingViewModel ApplicationSettingViewModel
        {
            get { return _applicationSettingViewModel; }
            set { _applicationSettingViewModel = value;
            OnPropertyChanged("ApplicationSettingViewModel");
            }
        }

        /// <summary>
        /// True from the start of Save until the continuation has run on the UI thread, including
        /// after a faulted save.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is loading.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is loading; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoading
        {
            get { return _isLoading; }
            set { _isLoading = value;
            OnPropertyChanged("IsLoading");}
        }

        /// <summary>
        /// Gets or sets the close setting command.
        /// </summary>
        /// <value>
        /// The close setting command.
        /// </value>
        public ICommand CloseSettingCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// CurrentRegion is set and both tab buttons are subscribed before the general tab's
        /// TouchCommand runs, so any TouchEvent that command raises already reaches
        /// OnTabButtonTouch.
        /// </summary>
        public SettingsViewModel()
        {
            CloseSettingCommand = new DelegateCommand(OnCloseSetting);
            GeneralSettingViewModel = new GeneralSettingViewModel();
            ApplicationSettingViewModel = new ApplicationSettingViewModel();
            
            GeneralSettingViewModel.TabButton.TouchEvent += OnTabButtonTouch;
            ApplicationSettingViewModel.TabButton.TouchEvent += OnTabButtonTouch;
            CurrentRegion = GeneralSettingViewModel;
            GeneralSettingViewModel.TabButton.TouchCommand.Execute(null);
        }
        #endregion

        #region Functions

        /// <summary>
        /// Save is reached only when CanSave passes; on failure only the popup is shown.
        /// </summary>
        private void OnCloseSetting()
        {
            PopupEventArgs args;
            if (!CanSave(out args))
            {
                // CanSave fills in only the message, so the background is set here.
                args.Background = (SolidColorBrush) new BrushConverter().ConvertFrom("#99FFFFFF");
                LauncherAggregator.Instance.GetEvent<PopupEvent>().Publish(args);
                return;
            }
            Save();
        }

        private void Save()
        {
            IsLoading = true;
            // The task is created unstarted so the continuation can be attached before Start at
            // the end.
            Task save = new Task(() => 
            {
                GlobalSettings.Instance.CurrentLanguage = GeneralSettingViewModel.InterfaceScreenViewModel.DefaultLanguage;
                GeneralSettingViewModel.Save();
                DataWrapper.SaveConfiguration();
                ApplicationSettingViewModel.UnLoad();

                // Each category and all of its applications are disposed, categories in parallel,
                // and the shared list is then emptied, so DataWrapper holds no category view
                // models once the task ends.
                var categories = DataWrapper.CategoryViewModels;
                Parallel.For(0, categories.Count, 
                    index =>
                        {
                            var category = categories[index];
                            foreach (ApplicationViewModel app in category.Applications)
                            {
                                app.Dispose();
                            }
                            category.Dispose();
                        });
                categories.Clear();
            });

            // ContinueWith without options runs after success and after a fault alike. The body is
            // marshalled to the dispatcher because it publishes a popup and raises CloseSetting.
            save.ContinueWith(task =>
                                  {
                                      System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                          {
                                              // A failed save shows its error instead of the success; closing
                                              // still reads back what was saved.
                                              LauncherAggregator.Instance.GetEvent<PopupEvent>().Publish(
                                   new PopupEventArgs
                                       {
                                           ActiveTime = 3,
                                           Background = (SolidColorBrush) new BrushConverter().ConvertFrom("#99FFFFFF"),
                                           Message = task.IsFaulted ? task.Exception.GetBaseException().Message : LocalizableStrings.AppSave_Success
                                       });
                                              if (CloseSetting != null)
                                                  CloseSetting(this, new EventArgs());
                                              IsLoading = false;
                                          }));
                                  });

            save.Start();
        }

        /// <summary>
        /// Nested Parallel.For loops check every category and, inside each one, every application.
        /// A failure writes "Name : message" into the shared args and sets the shared canSave to
        /// false. Stop prevents new iterations but lets running ones finish, so when several checks
        /// fail, which message remains is not fixed. If application X fails with "reason", the
        /// method returns false with Message "X : reason".
        /// </summary>
        private static bool CanSave(out PopupEventArgs popUpArgs)
        {
            bool canSave = true;
            popUpArgs = new PopupEventArgs();
            // A lambda cannot capture an out parameter, so this local is captured instead and
            // copied back at the end.
            PopupEventArgs args = popUpArgs;
            Parallel.For(0, DataWrapper.CategoryViewModels.Count, (i, outerLoopState) =>
            {
                string errorMsg;
                if (!DataWrapper.CategoryViewModels[i].CanSave(out errorMsg))
                {
                    args.Message = DataWrapper.CategoryViewModels[i].Model.Name + " : " + errorMsg;
                    canSave = false;
                    outerLoopState.Stop();
                }

                // A category's applications are checked even when the category's own check failed.
                Parallel.For(0, DataWrapper.CategoryViewModels[i].Applications.Count, (index, loopState) =>
                {
                    // Each application's check has its own message, which the others cannot overwrite.
                    string errorMsg;
                    if (!DataWrapper.CategoryViewModels[i].Applications[index].CanSave(out errorMsg))
                    {
                        args.Message = DataWrapper.CategoryViewModels[i].Applications[index].Model.Name + " : " + errorMsg;
                        canSave = false;
                        loopState.Stop();
                    }
                });
                // canSave is shared by all iterations, so a failure in any category stops the
                // outer loop here.
                if (!canSave)
                {
                    outerLoopState.Stop();
                }
            });
            popUpArgs = args;
            return canSave;
        }

        /// <summary>
        /// Any sender other than the general tab's button selects the application tab. The chosen
        /// tab's button becomes Clicked and the other becomes Normal.
        /// </summary>
        private void OnTabButtonTouch(object sender, EventArgs e)
        {
            if (CurrentRegion == sender)
                return;

            if(sender == GeneralSettingViewModel.TabButton)
            {
                GeneralSettingViewModel.TabButton.ButtonState = EButtonState.Clicked;
                ApplicationSettingViewModel.TabButton.ButtonState = EButtonState.Normal;
                CurrentRegion = GeneralSettingViewModel;
                // Switching to the general tab also runs the list button command of its interface
                // screen.
                GeneralSettingViewModel.InterfaceScreenViewModel.ListButton.TouchCommand.Execute(null);
                Console.WriteLine(GC.GetTotalMemory(false) + " General setting opened");
                return;
            }
            GeneralSettingViewModel.TabButton.ButtonState = EButtonState.Normal;
            ApplicationSettingViewModel.TabButton.ButtonState = EButtonState.Clicked;
            CurrentRegion = ApplicationSettingViewModel;
            Console.WriteLine(GC.GetTotalMemory(false) + " Application setting opened");
        }
        #endregion
    }
}
