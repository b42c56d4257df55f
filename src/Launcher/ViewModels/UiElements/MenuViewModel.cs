using System;
using Norbezo.Models;
using Launcher.Models;
using Prism.Commands;

namespace Launcher.ViewModels.UiElements
{
    /// <summary>
    /// Pop-out menu. Each action button raises MenuTouched with its EAction and then collapses the
    /// menu. The menu button only toggles visibility.
    /// </summary>
    public class MenuViewModel : Norbezo.ViewModels.BaseViewModel
    {
        #region Events

        /// <summary>
        /// The menu touched
        /// </summary>
        public event EventHandler<EAction> MenuTouched;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the menu visibility.
        /// </summary>
        /// <value>
        /// The menu visibility.
        /// </value>
        public EVisibility MenuVisibility
        {
            get
            {
                return _menuVisibility;
            }
            set
            {
                _menuVisibility = value;
                // The name string must match the property name exactly, or bindings to
                // MenuVisibility will not refresh.
                OnPropertyChanged("MenuVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the menu touch command.
        /// </summary>
        /// <value>
        /// The menu touch command.
        /// </value>
        public System.Windows.Input.ICommand MenuTouchCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the setting touch command.
        /// </summary>
        /// <value>
        /// The setting touch command.
        /// </value>
        public System.Windows.Input.ICommand SettingTouchCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the close touch command.
        /// </summary>
        /// <value>
        /// The close touch command.
        /// </value>
        public System.Windows.Input.ICommand CloseTouchCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the shutdown touch command.
        /// </summary>
        /// <value>
        /// The shutdown touch command.
        /// </value>
        public System.Windows.Input.ICommand ShutdownTouchCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the reboot touch command.
        /// </summary>
        /// <value>
        /// The reboot touch command.
        /// </value>
        public System.Windows.Input.ICommand RebootTouchCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Starts collapsed, so the menu stays hidden until the menu button is touched once.
        /// </summary>
        private EVisibility _menuVisibility = EVisibility.Collapsed;
        #endregion

        #region Constructor
        public MenuViewModel()
        {
            MenuTouchCommand = new DelegateCommand(OnMenuTouch);
            SettingTouchCommand = new DelegateCommand(OnSettingTouch);
            CloseTouchCommand = new DelegateCommand(OnCloseTouch);
            ShutdownTouchCommand = new DelegateCommand(OnShutdownTouch);
            RebootTouchCommand = new DelegateCommand(OnRebootTouch);
        }
        #endregion

        #region Functions
        private void OnRebootTouch()
        {
            // The event is raised before collapsing, so handlers run while the menu is still
            // visible. With no subscriber the action is dropped, but the menu still closes.
            if (MenuTouched != null)
                MenuTouched(this, EAction.Reboot);
            
            MenuVisibility = EVisibility.Collapsed;
        }

        private void OnShutdownTouch()
        {
            if (MenuTouched != null)
                MenuTouched(this, EAction.Shutdown);

            MenuVisibility = EVisibility.Collapsed;
        }

        private void OnCloseTouch()
        {
            if (MenuTouched != null)
                MenuTouched(this, EAction.CloseApp);

            MenuVisibility = EVisibility.Collapsed;
        }

        private void OnSettingTouch()
        {
            if (MenuTouched != null)
                MenuTouched(this, EAction.OpenSetting);

            MenuVisibility = EVisibility.Collapsed;
        }

        private void OnMenuTouch()
        {
            // Visible becomes Collapsed. Any other value becomes Visible.
            MenuVisibility = MenuVisibility == EVisibility.Visible ? EVisibility.Collapsed : EVisibility.Visible;
        }
        #endregion
    }
}
