/*
 * Code-behind for one application tile whose DataContext is its ApplicationViewModel. When
 * unloaded or finalized, it disposes the stream behind its bitmap and detaches the image and the
 * view model.
 */
using System;
using System.Windows.Media.Imaging;

namespace Launcher.Views
{
    using System.Windows.Controls;
    using System.Windows.Threading;
    using ViewModels;

    public partial class ApplicationView : IDisposable
    {
        #region Properties

        public ApplicationViewModel ViewModel
        {
            set { DataContext = value; }
            get { return DataContext as ApplicationViewModel; }
        }

        #endregion

        #region Constructor

        public ApplicationView()
        {
            InitializeComponent();
            // After layout, VisualState is assigned to itself so the setter's work runs again now
            // that the visual tree exists.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action) (() =>
            {
                if (ViewModel != null) ViewModel.VisualState = ViewModel.VisualState;
            }));
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs routedEventArgs)
        {
            Dispose();
        }

        #endregion

        #region Method

        public void Dispose()
        {
            // The release happens only when the caller is already on the view's dispatcher thread.
            if (Dispatcher.CheckAccess())
                Dispatcher.Invoke(new Action(() =>
                   {
                       if (AppImage != null)
                       {
                           if (AppImage.Source != null && (AppImage.Source as BitmapImage).StreamSource != null)
                           {
                               (AppImage.Source as BitmapImage).StreamSource.Dispose();
                               // Source is cleared after its stream is disposed, so the image no
                               // longer refers to that stream.
                               AppImage.Source = null;
                           }

                           AppImage = null;
                       }
                       ViewModel = null;
                       
                   }));
        }

        ~ApplicationView()
        {
            Dispose();
        }
        #endregion
    }
}
