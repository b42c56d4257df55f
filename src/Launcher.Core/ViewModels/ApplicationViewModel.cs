/*
 * Wraps an ApplicationModel for the launcher screen and the settings list. Initialize copies the
 * model's name to ButtonViewModel and subscribes to the model's changes, so later renames and
 * language switches reach the button. Dispose raises DeleteEvent and undoes that subscription. A
 * tap runs TouchUpCommand, which resolves Model.AppPath to a program and starts it, logging any
 * failure instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using IWshRuntimeLibrary;
using Launcher.Core.Helpers;
using Launcher.Models;
using Launcher.ViewModels.UiElements.Buttons;
using Norbezo.Models;
using Norbezo.ViewModels;
using NLog;
using Prism.Commands;

namespace Launcher.ViewModels
{
    /// <summary>
    /// One application tile: starts the application's program when touched, and owns the button
    /// that lists it in the settings.
    /// </summary>
    public class ApplicationViewModel : BaseViewModel
    {
        private ApplicationModel _model;
        private ESelectionState _selectionState = ESelectionState.Normal;
        private EVisualState _visualState;

        /// <summary>
        /// Raised when the application is disposed (deleted or unloaded).
        /// </summary>
        public event EventHandler DeleteEvent;

        /// <summary>
        /// Model and ButtonViewModel are created here, so both are non-null right after
        /// construction and Initialize can run at once.
        /// </summary>
        public ApplicationViewModel()
        {
            Model = new ApplicationModel();
            ButtonViewModel = new ApplicationSettingButtonViewModel();
            TouchUpCommand = new DelegateCommand(OnTouchUp);
        }

        public ApplicationModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        public ApplicationSettingButtonViewModel ButtonViewModel { get; set; }

        public ESelectionState SelectionState
        {
            get { return _selectionState; }
            set
            {
                _selectionState = value;
                OnPropertyChanged("SelectionState");
            }
        }

        public EVisualState VisualState
        {
            get { return _visualState; }
            set
            {
                _visualState = value;
                OnPropertyChanged("VisualState");
            }
        }

        /// <summary>
        /// True while the carousel is being dragged, so the touch is not taken for a tap.
        /// </summary>
        public bool IsManipulated { get; set; }

        public ICommand TouchUpCommand { get; set; }

        /// <summary>
        /// Call once per instance, because each call adds another PropertyChanged handler. The name
        /// is copied first because the handler only reacts to later changes.
        /// </summary>
        public void Initialize()
        {
            ButtonViewModel.Name = Model.Name;
            Model.Initialize();
            Model.PropertyChanged += OnModelPropertyChanged;
        }

        public void Dispose()
        {
            // Listeners are told before the model is detached and disposed, so they can still read
            // Model.
            DeleteEvent?.Invoke(this, EventArgs.Empty);
            if (Model != null)
            {
                Model.PropertyChanged -= OnModelPropertyChanged;
                Model.Dispose();
            }
        }

        public void SwitchToVisualState(EVisualState visualState)
        {
            VisualState = visualState;
        }

        public bool CanSave(out string errorMsg)
        {
            return SaveHelper.CanSave(this, out errorMsg);
        }

        /// <summary>
        /// Starts the program of Model.AppPath (a leading %variable% expanded; a .lnk started through
        /// its target) in its own folder.
        /// </summary>
        public void OnTouchUp()
        {
            try
            {
                // Every %NAME% pair is replaced from the environment; for example
                // %ProgramFiles%\Tool\tool.exe may become C:\Program Files\Tool\tool.exe. Unknown
                // names stay as written.
                var path = Environment.ExpandEnvironmentVariables(Model.AppPath);
                // The test ignores case, so Tool.LNK is resolved too. The shortcut's target
                // replaces the path, so the working folder below is the target's folder, not the
                // shortcut's.
                if (path.ToLower().EndsWith(".lnk"))
                {
                    path = ((IWshShortcut)new WshShell().CreateShortcut(path)).TargetPath;
                }
                // Without the shell, the path must name an executable. Path.GetDirectoryName of
                // C:\Apps\tool.exe gives C:\Apps as the working folder.
                Process.Start(new ProcessStartInfo(path)
                {
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(path)
                });
            }
            catch (Exception ex)
            {
                // A missing file or a bad shortcut is only logged here, and the tap does nothing
                // visible.
                LogManager.GetCurrentClassLogger().Error(ex);
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Model.Name != ButtonViewModel.Name)
            {
                ButtonViewModel.Name = Model.Name;
            }
        }
    }
}
