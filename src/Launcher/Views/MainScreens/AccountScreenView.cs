#region Imports

// System 
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
// Project
using Launcher.Core.DataManagers;
using Launcher.ViewModels.MainScreens;

#endregion

namespace Launcher.Views.MainScreens
{
    /// <summary>
    ///     Logique d'interaction pour AccountScreenView.xaml.
    /// </summary>
    public partial class AccountScreenView : UserControl
    {
        /// <summary>
        ///     ViewModel associé à cette vue.
        /// </summary>
        public AccountScreenViewModel ViewModel
        {
            // The cast expects DataContext to be an AccountScreenViewModel: a null DataContext
            // yields null, and any other type throws InvalidCastException.
            get { return (AccountScreenViewModel)DataContext; }
            set { DataContext = value; }
        }

        public AccountScreenView()
        {
            InitializeComponent();

            // Shows the version with a "V " prefix, so a version of 2.1 appears as "V 2.1".
            VersionRun.Text = "V " + DataWrapper.Version;

            // The license check is queued at Loaded priority so that it runs after the DataContext
            // has been assigned; called directly here, ViewModel would still be null.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                  ViewModel.CheckLicense();
            }));
        }
    }
}
