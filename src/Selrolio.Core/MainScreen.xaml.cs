/*
 * Login and admin panel screen, exported through MEF, with an imported view model serving as its
 * DataContext. While the admin panel is visible, it listens to the on-screen keyboard's view
 * model. Each key press becomes either routed text input or a synthetic key-down/key-up pair on
 * the PasswordBox. Every password change is pushed to the view model as a SecureString. Touch
 * boundary feedback and touch-ups on the admin panel are marked handled so they go no further.
 */
using System;
using System.ComponentModel.Composition;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Selrolio.Common;
using Selrolio.Data;
using Norbezo.VirtualKeyboard;
using Norbezo.VirtualKeyboard.Event;
using Bellabex.Modules.LockedMenu.Events;
using Bellabex.Modules.LockedMenu.ViewModel;
using Prism.Events;

namespace Selrolio.Core
{
    /// <summary>
    /// Обеспечивает UI для входа, и администраторской панели работы с системой
    /// </summary>
    [Export]
    public partial class MainScreen : UserControl
    {
        public MainScreen()
        {
            InitializeComponent();
            // Handling boundary feedback stops the window from visibly shifting when a touch
            // manipulation reaches its limit.
            ManipulationBoundaryFeedback += MainScreen_ManipulationBoundaryFeedback;
        }

        /// <summary>
        /// Translates one virtual keyboard press into PasswordBox input. Character keys fall
        /// through to the text-input raise at the end with their value. Space, CapsLock and Enter
        /// also fall through, but with empty text. The other listed command keys return early. Any
        /// special key not listed throws ArgumentOutOfRangeException.
        /// </summary>
        private void ViewModel_OnVirtualKeyboardEvent(object sender, Norbezo.VirtualKeyboard.Event.IVirtualKeyboardEvent virtualkeyboardevent)
        {
            String text = String.Empty;
            if (!virtualkeyboardevent.IsCommandKey)
            {
                text = virtualkeyboardevent.GetValue();
            }
            else
            {
                ESpecialKey key = KeyHelper.GetSpecialKey(virtualkeyboardevent);
                // The source is required to build KeyEventArgs; when the PasswordBox is not
                // attached to a presentation source (null), no synthetic key events are raised.
                PresentationSource source = System.Windows.PresentationSource.FromVisual(PasswordBox);
                switch (key)
                {
                    case ESpecialKey.Space:
                        break;
                    case ESpecialKey.CapsLock:
                        break;
                    // Enter raises a Return key-down/key-up pair so Return handlers on the box
                    // run, then clears the password, which triggers PasswordChanged, and breaks to
                    // the empty text raise.
                    case ESpecialKey.Enter:
                        if (source != null)
                        {
                            var keyDown = new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, source, 0, Key.Return);
                            keyDown.RoutedEvent = Keyboard.KeyDownEvent;
                            PasswordBox.RaiseEvent(keyDown);
                            var keyUp = new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, source, 0, Key.Return);
                            keyUp.RoutedEvent = Keyboard.KeyUpEvent;
                            PasswordBox.RaiseEvent(keyUp);
                            PasswordBox.Password = "";
                        }
                        break;
                    case ESpecialKey.Shift:
                        // Shift publishes a focus-lost keyboard event and returns without raising
                        // text input; the keyboard keeps the shift state itself.
                        ScreenMenuViewModel.EventAggregator.GetEvent<KeyboardEvent>().Publish(new CustomKeyboardEventArgs { Sender = this, GotFocus = false });
                        return;
                    case ESpecialKey.Escape:
                    case ESpecialKey.Numbers:
                        // The keyboard handles these itself (escape event, numbers layout).
                        return;
                    // Backspace, Left and Right are sent as key-down/key-up pairs so the
                    // PasswordBox deletes or moves its caret itself; returning skips the text
                    // raise.
                    case ESpecialKey.Backspace:
                        if (source != null)
                        {
                            var keyDown = new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, source, 0, Key.Back);
                            keyDown.RoutedEvent = Keyboard.KeyDownEvent;
                            PasswordBox.RaiseEvent(keyDown);
                            var keyUp = new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, source, 0, Key.Back);
                            keyUp.RoutedEvent = Keyboard.KeyUpEvent;
                            PasswordBox.RaiseEvent(keyUp);
                        }
                        return;
                    case ESpecialKey.Left:
                        if (source != null)
                        {
                            var keyDown = new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, source, 0, Key.Left);
                            keyDown.RoutedEvent = Keyboard.KeyDownEvent;
                            PasswordBox.RaiseEvent(keyDown);
                            var keyUp = new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, source, 0, Key.Left);
                            keyUp.RoutedEvent = Keyboard.KeyUpEvent;
                            PasswordBox.RaiseEvent(keyUp);
                        }
                        return;
                    case ESpecialKey.Right:
                        if (source != null)
                        {
                            var keyDown = new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, source, 0, Key.Right);
                            keyDown.RoutedEvent = Keyboard.KeyDownEvent;
                            PasswordBox.RaiseEvent(keyDown);
                            var keyUp = new KeyEventArgs(InputManager.Current.PrimaryKeyboardDevice, source, 0, Key.Right);
                            keyUp.RoutedEvent = Keyboard.KeyUpEvent;
                            PasswordBox.RaiseEvent(keyUp);

                        }
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
            }
            // Reached for character keys and for Space, CapsLock and Enter, the last three with
            // empty text. TextInput routed to the box inserts the text as if it had been typed.
            PasswordBox.RaiseEvent(
new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice,
new TextComposition(InputManager.Current, PasswordBox, text))
{ RoutedEvent = TextCompositionManager.TextInputEvent });

        }

        #region  MVVM support

        void MainScreen_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }


        /// <summary>
        /// MEF sets this, storing the view model as DataContext; the getter yields null whenever
        /// DataContext is not a MainScreenViewModel.
        /// </summary>
        [Import]
        public MainScreenViewModel ViewModel
        {
            get { return this.DataContext as MainScreenViewModel; }
            set { DataContext = value; }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The null check covers the time before the import or any other DataContext; the
            // SecureString is passed on, never a plain-text password.
            if (ViewModel != null)
                ViewModel.Password = ((PasswordBox)sender).SecurePassword;
        }

        /// <summary>
        /// Focusing on touch-up lets a tap on the box give it keyboard focus.
        /// </summary>
        private void PasswordBox_TouchUp(object sender, TouchEventArgs e)
        {
            ((PasswordBox)sender).Focus();
        }

        #endregion

        /// <summary>
        /// Keyboard presses reach the PasswordBox only while the admin panel is shown, and hiding
        /// detaches the handler, so show and hide pairs keep a single subscription. If the keyboard
        /// has no view model yet, the change is ignored.
        /// </summary>
        private void AdminPanel_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (KeyboardView.ViewModel == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                KeyboardView.ViewModel.OnVirtualKeyboardEvent += ViewModel_OnVirtualKeyboardEvent;
            }
            else
            {
                KeyboardView.ViewModel.OnVirtualKeyboardEvent -= ViewModel_OnVirtualKeyboardEvent;
            }
        }

        /// <summary>
        /// Handling touch-up here stops it from bubbling past the admin panel.
        /// </summary>
        private void AdminPanel_TouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }
    }
}
