/*
 * Drives a WPF on-screen keyboard view and its touch dragging. When the DataContext becomes a
 * VirtualKeyBoardViewModel, InitializeKeys walks the visual tree, gives each key view a new view
 * model, routes that view model's OnVirtualKeyboardEvent to the keyboard view model, and for most
 * key kinds subscribes it to the keyboard's PropertyChanged (Enter and graphic keys are not
 * subscribed). Touch manipulation moves the keyboard by adding deltas to a TranslateTransform. It
 * also sets IsManipulating on the view model. A flag admits only one manipulation until it
 * completes. When manipulation is enabled, a touch release runs the touched key's command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Bellabex.Tools.VirtualKeyboard.View;
using Norbezo.VirtualKeyboard.Event;
using Norbezo.VirtualKeyboard.ViewModel;

namespace Norbezo.VirtualKeyboard.View
{
    /// <summary>
    /// Interaction logic for VirtualKeyboardView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class VirtualKeyboardView
    {
        /// <summary>
        /// Set by the first ManipulationStarting and cleared only in OnManipulationCompleted; while
        /// true, later starts are cancelled.
        /// </summary>
        private bool _isManipulationStarted;
        /// <summary>
        /// Subscribes manipulation, touch-up and DataContext handlers; key wiring waits until a
        /// VirtualKeyBoardViewModel arrives as DataContext.
        /// </summary>
        public VirtualKeyboardView()
        {
            InitializeComponent();
            ManipulationStarting += OnManipulationStarting;
            ManipulationDelta += OnManipulationDelta;
            ManipulationCompleted += OnManipulationCompleted;
            // Registered with AddHandler so TouchUp events bubbling from key children reach this
            // view as long as nothing marked them handled.
            AddHandler(TouchUpEvent, new EventHandler<TouchEventArgs>(OnKeyTouchUp));
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or other DataContext leaves the keys as they were.
            if (DataContext is VirtualKeyBoardViewModel)
            {
                InitializeKeys();
            }
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs manipulationCompletedEventArgs)
        {
            _isManipulationStarted = false;
            ViewModel.IsManipulating = false;
        }

        /// <summary>
        /// When MEF imports the view model, the setter assigns DataContext, which raises
        /// DataContextChanged and so runs InitializeKeys.
        /// </summary>
        [Import]
        public VirtualKeyBoardViewModel ViewModel
        {
            get { return (VirtualKeyBoardViewModel) DataContext; }
            set { DataContext = value; }
        }

        private void InitializeKeys()
        {
            var virtualKeyBoardViewModel = (VirtualKeyBoardViewModel) DataContext;

            // If Content is not a DependencyObject, the search gets null and yields no keys.
            foreach (KeyView keyView in FindVisualChildren<KeyView>(Content as DependencyObject))
            {
                keyView.DataContext = new KeyViewModel();
                var keyViewViewModel = (KeyViewModel)keyView.DataContext;

                // The key glyphs declared on the view are copied into its view model.
                keyViewViewModel.NormalKey = keyView.NormalKey;
                keyViewViewModel.ShiftKey = keyView.ShiftKey;
                keyViewViewModel.SpecialKey = keyView.SpecialKey;
                keyViewViewModel.OnVirtualKeyboardEvent +=
                   virtualKeyBoardViewModel.OnVirtualKeyBoardEvent;
                virtualKeyBoardViewModel.PropertyChanged += keyViewViewModel.OnKeyboardChanged;
            }

            foreach (ShiftKeyView keyView in FindVisualChildren<ShiftKeyView>(Content as DependencyObject))
            {
                var shiftKeyViewViewModel = new ShiftKeyViewModel();
                shiftKeyViewViewModel.OnVirtualKeyboardEvent +=
                  virtualKeyBoardViewModel.OnVirtualKeyBoardEvent;
                virtualKeyBoardViewModel.PropertyChanged += shiftKeyViewViewModel.OnKeyboardChanged;
                keyView.DataContext = shiftKeyViewViewModel;
            }

            foreach (NumberKeyView keyView in FindVisualChildren<NumberKeyView>(Content as DependencyObject))
            {
                var numberKeyViewViewModel = new NumberKeyViewModel();
                numberKeyViewViewModel.OnVirtualKeyboardEvent +=
                  virtualKeyBoardViewModel.OnVirtualKeyBoardEvent;
                virtualKeyBoardViewModel.PropertyChanged += numberKeyViewViewModel.OnKeyboardChanged;
                keyView.DataContext = numberKeyViewViewModel;
            }
            foreach (EnterKeyView enterKeyView in FindVisualChildren<EnterKeyView>(Content as DependencyObject))
            {
                var enterKeyViewModel = new SpecialKeyViewModel (ESpecialKey.Enter);
                enterKeyViewModel.OnVirtualKeyboardEvent +=
                  virtualKeyBoardViewModel.OnVirtualKeyBoardEvent;
                enterKeyView.DataContext = enterKeyViewModel;
            }
            foreach (EscapeKeyView keyView in FindVisualChildren<EscapeKeyView>(Content as DependencyObject))
            {
                var escapeKeyViewModel = new EscapeKeyViewModel();
                escapeKeyViewModel.OnVirtualKeyboardEvent += virtualKeyBoardViewModel.OnVirtualKeyBoardEvent;
                virtualKeyBoardViewModel.PropertyChanged += escapeKeyViewModel.OnKeyboardChanged;
                keyView.DataContext = escapeKeyViewModel;
            }

            // Graphic keys get either a special-key or a plain-key view model, chosen by
            // IsSpecialKey.
            foreach (var graphicKeyView in FindVisualChildren<GraphicKeyView>(Content as DependencyObject))
            {
                BaseKeyViewModel graphicKeyViewViewModel;
                if (graphicKeyView.IsSpecialKey)
                {
                    // Matches KeyValue against enum member names; if none matches, SingleOrDefault
                    // returns the default ESpecialKey value (its zero value), so an unknown name
                    // still builds a view model.
                    var specialKey =
                         Enum.GetValues(typeof(ESpecialKey)).OfType<ESpecialKey>().SingleOrDefault(x => x.ToString() == graphicKeyView.KeyValue);
                    graphicKeyViewViewModel = new SpecialKeyViewModel(specialKey);
                }
                else
                {
                    graphicKeyViewViewModel = new KeyViewModel {KeyValue = graphicKeyView.KeyValue};
                }
                graphicKeyViewViewModel.OnVirtualKeyboardEvent +=
                  virtualKeyBoardViewModel.OnVirtualKeyBoardEvent;

                graphicKeyView.DataContext = graphicKeyViewViewModel;
            }
        }

        /// <summary>
        /// Depth-first, parent before children: for a root with children [A, Panel{B}], a search
        /// for A's and B's type yields A, then B. A match is still searched below, so a match
        /// nested inside another match is also returned.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null)
            {
                yield break;
            }

            // The child count is read again on every pass.
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                // The null check is redundant with the type test, since `is` is false for null.
                if (child != null && child is T)
                {
                    yield return (T)child;
                }

                foreach (var childOfChild in FindVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // The host gives the keyboard a TransformGroup whose second child is its translation.
            var translation = (TranslateTransform)((TransformGroup)RenderTransform).Children[1];
            translation.X += e.DeltaManipulation.Translation.X;
            translation.Y += e.DeltaManipulation.Translation.Y;
            // Only a nonzero move marks the keyboard as manipulating, so a touch that does not
            // move it is not treated as a drag.
            if (e.DeltaManipulation.Translation.Length > 0)
            {
                ViewModel.IsManipulating = true;
            }
            // Handled stops the delta from bubbling to ancestors.
            e.Handled = true;
        }

        private void OnKeyTouchUp(object sender, TouchEventArgs e)
        {
            // Inside a manipulation-enabled keyboard WPF turns no touch into a mouse click, so the
            // touched key runs its command here; elsewhere the key's MouseBinding does it.
            var key = (e.OriginalSource as FrameworkElement)?.DataContext as BaseKeyViewModel;
            // With manipulation off this handler does nothing, leaving key activation to the key's
            // own input bindings.
            if (IsManipulationEnabled && key != null)
            {
                key.KeyCommand.Execute(null);
            }
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            if (IsManipulationEnabled)
            {
                // A second ManipulationStarting before completion is cancelled, so only one drag
                // moves the keyboard at a time.
                if (_isManipulationStarted == false)
                {
                    _isManipulationStarted = true;
                }
                else
                {
                    e.Cancel();
                    return;
                }
                // Deltas are reported in the parent's coordinates, matching the space the
                // TranslateTransform moves in. The cast throws if Parent is not a
                // FrameworkElement.
                e.ManipulationContainer = (FrameworkElement)Parent;
                e.Mode = ManipulationModes.All;
                // Single-finger drags are allowed, so one touch can move the keyboard.
                e.IsSingleTouchEnabled = true;
                e.Handled = true;

            }
        }
    }
}
