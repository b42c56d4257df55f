/*
 * A touch button that hides itself when loaded and after each press. It becomes visible again when
 * the command mediator sends a CommandEnded message whose payload is true.
 */
using System.Windows;
using Selrolio.Common.Helpers;
using Selrolio.Core.Mediator;

namespace Selrolio.Core.Views.Buttons
{
    public class ServerAlertBtn : TouchButton
    {
        #region --------------------------------- CONSTRUCTORS

        static ServerAlertBtn()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ServerAlertBtn),
                                                     new FrameworkPropertyMetadata(typeof(ServerAlertBtn)));
        }

        public ServerAlertBtn()
        {
            // Each instance registers its own handler with the mediator singleton. The payload is
            // cast to bool, so a false payload leaves the visibility as it is.
            CommandMediator.Instance.Register(printerLessMode =>
            {
                if ((bool)printerLessMode)
                {
                    Visibility = Visibility.Visible;
                }
            },CommandMediator.ViewModelMessages.CommandEnded);

            // Collapsing on Loaded overrides any visibility the style or XAML set, so the button
            // starts hidden.
            Loaded += OnLoaded;
        }
        #endregion

        #region PROTECTED METHODS

        protected override void Execute()
        {
            base.Execute();
            // Hides the button after the base Execute, so a press both runs the action and clears
            // the alert until the next true CommandEnded.
            Visibility = Visibility.Collapsed;
        }
        #endregion

        #region --------------------------------- PRIVATE METHODS

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
