#region Imports

// System 
using System;
using System.Windows.Controls;
using Launcher.ViewModels.MainScreens;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows;

#endregion

namespace Launcher.Views.MainScreens
{
    /// <summary>
    ///     Logique d'interaction pour InterfaceScreenView.xaml.
    /// </summary>
    public partial class InterfaceScreenView : UserControl, IDisposable
    {
        /// <summary>
        ///     ViewModel associé à cette vue.
        /// </summary>
        public InterfaceScreenViewModel ViewModel
        {
            get { return (InterfaceScreenViewModel)DataContext; }
            set { DataContext = value; }
        }

        public InterfaceScreenView()
        {
            InitializeComponent();

            // Loading the data and subscribing to ResetPassword both wait until Loaded priority,
            // when ViewModel is no longer null.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(
                        () =>
                        {
                            ViewModel.GetData();
                            ViewModel.ResetPassword += OnResetPassword;
                        }));
            // We need to unsubscribe to avoid memory leaks
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// When the view model raises ResetPassword, all three password fields are emptied
        /// together.
        /// </summary>
        private void OnResetPassword(object sender, EventArgs e)
        {
            OldPasswordBox.ResetPassword();
            NewPasswordBox.ResetPassword();
            RePasswordBox.ResetPassword();
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Dispose();
        }

        /// <summary>
        ///     Suppression des événements.
        /// </summary>
        public void Dispose()
        {
            // Here the Unloaded handler is also removed inside the thread check, so a call from
            // any other thread does nothing at all.
            if (Dispatcher.CheckAccess())
                Dispatcher.Invoke((Action)(() => { 
                                         Unloaded -= OnUnloaded;

                                         if (Logo != null)
                                         {
                                             var logoSource = Logo.Source as BitmapImage;
                                             // Only a BitmapImage created from a stream has a
                                             // StreamSource; an image loaded from a URI keeps its
                                             // Source, although Logo is still set to null.
                                             if (logoSource != null && logoSource.StreamSource != null)
                                             {
                                                 // The stream is disposed before Source is cleared,
                                                 // so the stream of the displayed image is released.
                                                 logoSource.StreamSource.Dispose();
                                                 Logo.Source = null;
                                             }
                                             Logo = null;
                                         }
                                                     
                                         // ViewModel may already be null, for example after an
                                         // earlier Dispose.
                                         if (ViewModel != null)
                                         {
                                             ViewModel.ResetPassword -= OnResetPassword;
                                         }
                                                     
                                         ViewModel = null;
                                     }));
        }

        /// <summary>
        ///     Destructor
        /// </summary>
        ~InterfaceScreenView()
        {
            // Finalizers run on the finalizer thread, where CheckAccess returns false, so this
            // call skips the dispatched cleanup.
            Dispose();
        }
    }
}
