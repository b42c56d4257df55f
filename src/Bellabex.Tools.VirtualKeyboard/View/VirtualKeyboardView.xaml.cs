/*
 * An on-screen keyboard view that can be dragged by touch. When it receives a keyboard view model,
 * it walks its own visual tree and gives each key control a new key view model wired to that
 * keyboard model. Each key model's OnVirtualKeyboardEvent feeds the keyboard model's
 * OnVirtualKeyBoardEvent, and the keyboard's PropertyChanged feeds back into every key model
 * except Enter and graphic keys. Manipulation handlers move the view by adding drag deltas to a
 * translation inside its RenderTransform and report dragging through IsManipulating. The
 * _isManipulationStarted flag allows only one manipulation until the current one completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Bellabex.Tools.VirtualKeyboard.Event;
using Bellabex.Tools.VirtualKeyboard.ViewModel;

namespace Bellabex.Tools.VirtualKeyboard.View
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class VirtualKeyboardView
    {
        #region Fields

        /// <summary>
        /// Set from a granted ManipulationStarting until ManipulationCompleted; any further
        /// ManipulationStarting seen while it is set is cancelled.
        /// </summary>
        private bool _isManipulationStarted;

        #endregion

        #region Constructors

        public VirtualKeyboardView()
        {
            InitializeComponent();

            ManipulationStarting += OnManipulationStarting;
            ManipulationDelta += OnManipulationDelta;
            ManipulationCompleted += OnManipulationCompleted;
            AddHandler(TouchUpEvent, new EventHandler<TouchEventArgs>(OnKeyTouchUp));

            // InitializeKeys runs here rather than in the constructor because MEF fills the
            // imported ViewModel after construction, and that setter assigns DataContext.
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext, including null, leaves the keys unwired.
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

        #endregion

        #region Properties

        /// <summary>
        /// The setter routes through DataContext, so an import triggers OnDataContextChanged; the
        /// getter's cast throws if DataContext holds a different non-null type.
        /// </summary>
        [Import]
        public VirtualKeyBoardViewModel ViewModel
        {
            get { return (VirtualKeyBoardViewModel) DataContext; }
            set { DataContext = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Key views are matched by type anywhere beneath Content, so keys inside nested panels are
        /// included; if Content is not a DependencyObject, the search gets null and nothing is
        /// wired.
        /// </summary>
        private void InitializeKeys()
        {
            var viewModel = (VirtualKeyBoardViewModel)DataContext;
            foreach (var key in FindVisualChildren<KeyView>(Content as DependencyObject))
            {
                // The KeyView's NormalKey, ShiftKey and SpecialKey are copied into the new model,
                // which also receives the keyboard's property changes.
                key.DataContext = new KeyViewModel();
                var dataContext = (KeyViewModel) key.DataContext;
                dataContext.NormalKey = key.NormalKey;
                dataContext.ShiftKey = key.ShiftKey;
                dataContext.SpecialKey = key.SpecialKey;
                dataContext.OnVirtualKeyboardEvent += viewModel.OnVirtualKeyBoardEvent;
                viewModel.PropertyChanged += dataContext.OnKeyboardChanged;
            }

            foreach (var shiftKeyView in FindVisualChildren<ShiftKeyView>(Content as DependencyObject))
            {
                var shiftKeyViewModel = new ShiftKeyViewModel();
                shiftKeyViewModel.OnVirtualKeyboardEvent += viewModel.OnVirtualKeyBoardEvent;
                viewModel.PropertyChanged += shiftKeyViewModel.OnKeyboardChanged;
                shiftKeyView.DataContext = shiftKeyViewModel;
            }

            foreach (var number in FindVisualChildren<NumberKeyView>(Content as DependencyObject))
            {
                var numberKeyViewModel = new NumberKeyViewModel();
                numberKeyViewModel.OnVirtualKeyboardEvent += viewModel.OnVirtualKeyBoardEvent;
                viewModel.PropertyChanged += numberKeyViewModel.OnKeyboardChanged;
                number.DataContext = numberKeyViewModel;
            }

            // Enter keys get a model fixed to ESpecialKey.Enter and, unlike the other kinds here,
            // are not subscribed to keyboard PropertyChanged.
            foreach (var enter in FindVisualChildren<EnterKeyView>(Content as DependencyObject))
            {
                var specialKeyViewModel = new SpecialKeyViewModel(ESpecialKey.Enter);
                specialKeyViewModel.OnVirtualKeyboardEvent += viewModel.OnVirtualKeyBoardEvent;
                enter.DataContext = specialKeyViewModel;
            }

            foreach (var escape in FindVisualChildren<EscapeKeyView>(Content as DependencyObject))
            {
                var escapeKeyViewModel = new EscapeKeyViewModel();
                escapeKeyViewModel.OnVirtualKeyboardEvent += viewModel.OnVirtualKeyBoardEvent;
                viewModel.PropertyChanged += escapeKeyViewModel.OnKeyboardChanged;
                escape.DataContext = escapeKeyViewModel;
            }

            foreach (var graphicKeyView in FindVisualChildren<GraphicKeyView>(Content as DependencyObject))
            {
                BaseKeyViewModel graphicKeyViewModel;
                // A special key's KeyValue must equal an ESpecialKey member name exactly and
                // case-sensitively, e.g. "Enter" gives ESpecialKey.Enter; with no match,
                // SingleOrDefault yields the enum's default value.
                if (graphicKeyView.IsSpecialKey)
                {
                    graphicKeyViewModel = new SpecialKeyViewModel(Enum.GetValues(typeof(ESpecialKey)).OfType<ESpecialKey>().SingleOrDefault(x => x.ToString() == graphicKeyView.KeyValue));
                }
                else
                {
                    graphicKeyViewModel = new KeyViewModel()
                    {
                        KeyValue = graphicKeyView.KeyValue
                    };

                }

                graphicKeyViewModel.OnVirtualKeyboardEvent += viewModel.OnVirtualKeyBoardEvent;
                graphicKeyView.DataContext = graphicKeyViewModel;
            }
        }

        /// <summary>
        /// Searches the visual tree recursively in order to find all the elements of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of object to find.</typeparam>
        /// <param name="depObj">The element whose visual tree is searched.</param>
        /// <returns>An IEnumerable<typeparamref name="T"/></returns>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {

            // A null root yields an empty sequence.
            if (depObj != null)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    // The traversal is depth-first, and each matching child is yielded before its
                    // own descendants. A match's matching descendants are returned too.
                    var child = VisualTreeHelper.GetChild(depObj, i);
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
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // The host gives the keyboard a TransformGroup whose second child is its translation.
            var translation = (TranslateTransform)((TransformGroup)RenderTransform).Children[1];
            // Deltas accumulate on the current offset. For example, X at 10 with a delta of 5
            // becomes 15, measured in the ManipulationContainer's coordinates.
            translation.X += e.DeltaManipulation.Translation.X;
            translation.Y += e.DeltaManipulation.Translation.Y;
            // A zero-length delta leaves IsManipulating as it was, so a motionless touch does not
            // set it.
            if (e.DeltaManipulation.Translation.Length > 0)
            {
                ViewModel.IsManipulating = true;
            }
            e.Handled = true;
        }

        private void OnKeyTouchUp(object sender, TouchEventArgs e)
        {
            // Inside a manipulation-enabled keyboard WPF turns no touch into a mouse click, so the
            // touched key runs its command here; elsewhere the key's MouseBinding does it.
            var key = (e.OriginalSource as FrameworkElement)?.DataContext as BaseKeyViewModel;
            // The key model is read from the touched element's DataContext, which that element
            // inherits from its enclosing key view unless it sets its own.
            if (IsManipulationEnabled && key != null)
            {
                key.KeyCommand.Execute(null);
            }
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            if (IsManipulationEnabled)
            {
                if (!_isManipulationStarted)
                {
                    _isManipulationStarted = true;
                }
                else
                {
                    // Cancelling keeps a second touch from starting a parallel manipulation while
                    // one is running.
                    e.Cancel();
                    return;
                }

                // Deltas are reported relative to the parent; the cast throws if Parent is not a
                // FrameworkElement.
                e.ManipulationContainer = (FrameworkElement) Parent;
                // All modes are requested, but OnManipulationDelta applies only the translation
                // part.
                e.Mode = ManipulationModes.All;
                e.IsSingleTouchEnabled = true;
                e.Handled = true;
            }
        }

        #endregion
    }
}
