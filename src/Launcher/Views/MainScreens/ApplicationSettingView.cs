#region Imports

// System 
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;

// Project
using Launcher.ViewModels.MainScreens;
using Launcher.Views.UiElements.Buttons;

#endregion

namespace Launcher.Views.MainScreens
{
    /// <summary>
    ///     Logique d'interaction pour ApplicationSettingView.xaml.
    /// </summary>
    public partial class ApplicationSettingView : UserControl, IDisposable
    {
        /// <summary>
        ///     ViewModel associé à cette vue.
        /// </summary>
        public ApplicationSettingViewModel ViewModel
        {
            // The getter casts DataContext, and the setter replaces it, so assigning null here
            // detaches every binding in the view.
            get { return (ApplicationSettingViewModel)DataContext; }
            set { DataContext = value; }
        }

        #region Ctor

        public ApplicationSettingView()
        {
            InitializeComponent();

            // GetData is deferred until Loaded priority so the view model set after construction
            // is available.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(
                        () =>
                            {
                                ViewModel.GetData();
                            }));

            // We need to unsubscribe to avoid memory leaks
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Removing the control from the tree triggers full cleanup through Dispose.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Marking the event handled stops WPF from moving the window when a touch scroll reaches
        /// the end of its content.
        /// </summary>
        private void UIElement_OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        ///     Suppression des événements.
        /// </summary>
        public void Dispose()
        {
            // Detaching Unloaded first means a second unload cannot call Dispose again, and this
            // line runs on any thread.
            Unloaded -= OnUnloaded;

            // The rest of the cleanup runs only on the dispatcher's own thread; from another
            // thread only the Unloaded handler is removed.
            if (Dispatcher.CheckAccess())
                Dispatcher.Invoke(
                    (Action)
                        (() =>
                            {
                                ScrollViewer.ManipulationBoundaryFeedback -= UIElement_OnManipulationBoundaryFeedback;

                                // Each list is checked because an earlier Dispose has already set
                                // it to null.
                                if (ApplicationList != null)
                                {
                                    ApplicationList.RenderTransform = null;
                                    ApplicationList.ItemsSource = null;
                                }

                                ApplicationList = null;

                                if (CategoriesList != null)
                                {
                                    CategoriesList.RenderTransform = null;
                                    CategoriesList.ItemsSource = null;
                                }

                                CategoriesList = null;
                                // Clearing the view model also clears DataContext, releasing the
                                // bindings to it.
                                ViewModel = null;
                            }));
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Clicking the background deselects the application currently being edited.
        /// </summary>
        private void HitBox_OnTouchDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // The ScrollViewer counts only when the pointer is over the ScrollViewer itself and
            // not over one of its child items, so clicks on list entries are ignored.
            if (sender == HitBox || (sender == ScrollViewer && ScrollViewer.IsMouseDirectlyOver))
            {
                // Focus is cleared through a Render-priority dispatch rather than at once.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(Keyboard.ClearFocus));
                if (ViewModel.EditorViewModel.CurrentApplication != null)
                    ViewModel.EditorViewModel.CurrentApplication.ButtonViewModel.ButtonState = Norbezo.Models.EButtonState.Normal;
                // The previous application's button is set back to Normal before the selection is
                // cleared, so no button stays shown as selected.
                ViewModel.EditorViewModel.CurrentApplication = null;
            }
        }

        #endregion
    }
}
