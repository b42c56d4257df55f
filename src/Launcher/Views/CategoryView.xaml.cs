/*
 * Code-behind for a category's endlessly looping horizontal strip of application tiles on a
 * LoopPanel. A horizontal drag shifts the panel's Offset, the selected index comes from the offset
 * modulo the child count, and ChangeUi moves the Selected state to that application. On release,
 * an eased animation snaps the offset to a whole step. A tap, meaning cumulative movement within
 * DataWrapper.TapTolerance, either scrolls to the tapped tile or runs its TouchUpCommand.
 * Navigation requests from the view model step one tile with wraparound. The handlers share the
 * selection indices and gesture flags kept in the fields.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Norbezo.Models;
using Launcher.Core.DataManagers;
using Norbezo.Utils;
using Launcher.Models;
using Launcher.ViewModels;
using Norbezo.UiElements.Panels;
using Touch = System.Windows.Input.Touch;

namespace Launcher.Views
{
    public partial class CategoryView : IDisposable
    {
        #region Field

        /// <summary>
        /// Found in the items control's visual tree during OnLoad; it is null until then and after
        /// Dispose.
        /// </summary>
        public Norbezo.UiElements.Panels.LoopPanel LoopPanel;
        /// <summary>
        /// Drag pixels per unit of Offset: a 400-pixel horizontal drag moves the panel by 1, and a
        /// 200-pixel drag moves it by 0.5.
        /// </summary>
        public const int Velocity = 400;

       
        #endregion

        #region Properties

        /// <summary>
        /// Panel offset captured at load and added back whenever the offset is snapped.
        /// </summary>
        private double _originOffset;
        /// <summary>
        /// Index of the item last marked Selected; ChangeUi returns it to Normal when the selection
        /// moves.
        /// </summary>
        private int _previousSelectedItem;
        private int _selectedItem;
        /// <summary>
        /// True while a ScrollToIndex animation runs, so a manipulation completing meanwhile does
        /// not snap with MoveItem.
        /// </summary>
        private bool _isTouchedItem;
        /// <summary>
        /// Absolute cumulative translation of the gesture as of the last delta event; reset to zero
        /// on completion.
        /// </summary>
        private double _deltaManipulationX;
        private double _deltaManipulationY;

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public CategoryViewModel ViewModel
        {
            get { return DataContext as CategoryViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Set false at the start of each gesture and true once the cumulative drag passes
        /// DataWrapper.TapTolerance. Tap handlers act only while it is false.
        /// </summary>
        public bool _hasMoved = false; 
        #endregion

        #region Constructor
        public CategoryView()
        {
            InitializeComponent();
            Loaded += OnLoad;
            Unloaded += OnUnloaded;
        }
        
        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs routedEventArgs)
        {
            Dispose();
        }
        #endregion
        #region Methods

        /// <summary>
        /// The view model work is deferred to Loaded priority. The first application becomes
        /// current and any Selected applications are reset. The current one is selected again only
        /// if the category is selected and shown as a line. The panel lookup below runs at once.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action)(() =>
            {
                if (ViewModel != null)
                {
                    if (ViewModel.Applications.Count > 0)
                        ViewModel.CurrentApplication = ViewModel.Applications[0];
                    foreach (ApplicationViewModel app in ViewModel.Applications)
                    {
                        if (app.SelectionState == ESelectionState.Selected)
                            app.SelectionState = ESelectionState.Normal;
                    }
                    if (ViewModel.CurrentApplication != null)
                    {
                        if (ViewModel.SelectionState == ESelectionState.Selected)
                        {
                            ViewModel.CurrentApplication.SelectionState = ViewModel.VisualState == EVisualState.Line
                                ? ESelectionState.Selected
                                : ESelectionState.Normal;
                        }
                        else
                        {
                            ViewModel.CurrentApplication.SelectionState = ESelectionState.Normal;
                        }
                    }
                    ViewModel.ApplicationNavigationRequested += OnApplicationNavigationRequested;
                }
            }));
            var lp = ApplicationsItemsControl.GetChildOfType<Norbezo.UiElements.Panels.LoopPanel>();
            if (lp != null)
            {
                LoopPanel = lp;
                LoopPanel.IsManipulationEnabled = true;
                _originOffset = lp.Offset;
            }
        }

        /// <summary>
        /// Steps one item and wraps. With 5 applications, Left from index 0 gives 4 and Right from
        /// 4 gives 0. If the current application is not in the list, IndexOf gives -1, so Left
        /// yields the last index and Right yields 0.
        /// </summary>
        private void OnApplicationNavigationRequested(object sender, EDirection eDirection)
        {
            int index = ViewModel.Applications.IndexOf(ViewModel.CurrentApplication);
            int newIndex;
            if (eDirection == EDirection.Left)
            {
                newIndex = index - 1;
                if (newIndex < 0)
                    newIndex = ViewModel.Applications.Count - 1;
            }
            else
            {
                newIndex = index + 1;
                if (newIndex > ViewModel.Applications.Count - 1)
                    newIndex = 0;
            }
            ScrollToIndex(newIndex);
        }

        public void LoopPanel_OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Set the Reference Frame to the Current Application Window
            e.ManipulationContainer = System.Windows.Application.Current.MainWindow;
            _hasMoved = false;
        }

        /// <summary>
        /// Only mostly horizontal gestures get these decelerations and are marked handled; the test
        /// uses the totals stored by the last delta event.
        /// </summary>
        public void LoopPanel_OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            if (Math.Abs(_deltaManipulationX) > Math.Abs(_deltaManipulationY))
            {
                e.TranslationBehavior.DesiredDeceleration =.0048;
                e.RotationBehavior.DesiredDeceleration = .00072;
                e.Handled = true;
            }
        }

        public void LoopPanel_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (ViewModel.SelectionState != ESelectionState.Selected)
                return;
            if (Math.Abs(e.DeltaManipulation.Translation.X) > Math.Abs(e.DeltaManipulation.Translation.Y))
            {
                // These totals come from the previous delta event, because they are updated only
                // after the move. Once they pass the tolerance, each application is flagged as
                // manipulated through the dispatcher, since the parallel loop does not run on the
                // UI thread.
                if (_deltaManipulationX > DataWrapper.TapTolerance||_deltaManipulationY > DataWrapper.TapTolerance)
                {
                    Parallel.For(0, ViewModel.Applications.Count, 
                        index =>
                        {
                            Dispatcher.InvokeAsync(new Action(() =>
                            {
                                if (!ViewModel.Applications[index].IsManipulated)
                                    ViewModel.Applications[index].IsManipulated = true;
                            }));
                        });
                }
                // Dragging right lowers the offset: a 200-pixel drag to the right subtracts 0.5.
                LoopPanel.Offset -= e.DeltaManipulation.Translation.X/Velocity;
                if (LoopPanel.Offset < 0)
                {
                    // For a negative offset the index counts back from the end. With 5 children
                    // and Offset -1.3, Floor gives -2 and the remainder is -2, so the index is 5 -
                    // 2 = 3. At Offset -5 the result is 5, which the modulo below maps to 0.
                    _selectedItem = LoopPanel.Children.Count - (int)Math.Abs(Math.Floor(LoopPanel.Offset) % LoopPanel.Children.Count);
                }
                else
                {
                    // With 5 children and Offset 7.2, Floor gives 7 and the index is 2.
                    _selectedItem = (int)Math.Abs(Math.Floor(LoopPanel.Offset) % LoopPanel.Children.Count);
                }
                _selectedItem %= LoopPanel.Children.Count;
                ChangeUi();
                e.Handled = true;
            }

            // Stored after the move, so the tests above and in the inertia handler see the
            // previous event's totals.
            _deltaManipulationX = Math.Abs(e.CumulativeManipulation.Translation.X);
            _deltaManipulationY = Math.Abs(e.CumulativeManipulation.Translation.Y);
            if (_deltaManipulationX > DataWrapper.TapTolerance || _deltaManipulationY > DataWrapper.TapTolerance)
            {
                _hasMoved = true;
            }
            else
            {
                _hasMoved = false;
            }
        }

        /// <summary>
        /// A release snaps the strip unless a ScrollToIndex animation is running. The gesture
        /// totals and every application's manipulated flag are then cleared.
        /// </summary>
        public void LoopPanel_OnManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (ViewModel.SelectionState != ESelectionState.Selected)
                return;
            if (!_isTouchedItem)
            {
                MoveItem();
            }
            _deltaManipulationX = _deltaManipulationY = 0;
            foreach (ApplicationViewModel app in ViewModel.Applications)
            {
                app.IsManipulated = false;
            }
        }

        /// <summary>
        /// Clamps the index, then takes whichever of the direct, plus-count and minus-count
        /// differences is smallest in magnitude, so the strip goes the short way round. With 5
        /// applications, moving from 4 to 0 gives candidates 4, 9 and -1, so the offset rises by 1.
        /// Moving from 0 to 4 gives -4, 1 and -9, so the offset falls by 1.
        /// </summary>
        private void ScrollToIndex(int index)
        {
            _isTouchedItem = true;
            index = Math.Min(Math.Max(0, index), ViewModel.Applications.Count - 1);
            int current = ViewModel.Applications.IndexOf(ViewModel.CurrentApplication);
            int directDiff = current - index;
            int diffPlusLoop = current - index + ViewModel.Applications.Count;
            int diffMinusLoop = current - index - ViewModel.Applications.Count;
            int diff = Math.Abs(directDiff) < Math.Abs(diffPlusLoop) ? Math.Abs(directDiff) < Math.Abs(diffMinusLoop) ? directDiff : diffMinusLoop : Math.Abs(diffPlusLoop) < Math.Abs(diffMinusLoop) ? diffPlusLoop : diffMinusLoop;
            System.Windows.Media.Animation.DoubleAnimation animation = new System.Windows.Media.Animation.DoubleAnimation(LoopPanel.Offset, LoopPanel.Offset - diff, new Duration(TimeSpan.FromSeconds(0.5)))
            {
                // Stop drops the animated value when the animation ends, so Completed writes the
                // final offset as the panel's own value.
                FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop,
                EasingFunction = new System.Windows.Media.Animation.QuinticEase()
                {
                    EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut
                }
            };
            animation.Completed += (s, o) => 
                                                {
                                                    LoopPanel.Offset = index + _originOffset;
                                                    _isTouchedItem = false;
                                                };
            LoopPanel.BeginAnimation(Norbezo.UiElements.Panels.LoopPanel.OffsetProperty, animation);
            // The selection changes at once, before the animation ends; the old index is kept so
            // ChangeUi can reset that item.
            _previousSelectedItem = _selectedItem;
            _selectedItem = index;
            ChangeUi();
        }

        /// <summary>
        /// Snaps to the whole step below the current offset plus the load-time offset, and derives
        /// the index with the drag handler's formula.
        /// </summary>
        public void MoveItem()
        {
            ScrollToOffset(Math.Floor(LoopPanel.Offset) + _originOffset);
            if (LoopPanel.Offset < 0)
            {
                _selectedItem = LoopPanel.Children.Count - (int)Math.Abs(Math.Floor(LoopPanel.Offset) % LoopPanel.Children.Count);
            }
            else
            {
                _selectedItem = (int)Math.Abs(Math.Floor(LoopPanel.Offset) % LoopPanel.Children.Count);
            }
            _selectedItem %= LoopPanel.Children.Count;
            ChangeUi();
        }

        /// <summary>
        /// Acts only for a selected category shown as a line. The indexed application becomes
        /// current and Selected, and the previous one returns to Normal if it differs.
        /// </summary>
        public void ChangeUi()
        {
            if (ViewModel.SelectionState == ESelectionState.Selected&&ViewModel.VisualState == EVisualState.Line)
            {
                ViewModel.CurrentApplication = ViewModel.Applications[_selectedItem];
                ViewModel.CurrentApplication.SelectionState = ESelectionState.Selected;
                if (_previousSelectedItem != _selectedItem)
                {
                    ViewModel.Applications[_previousSelectedItem].SelectionState = ESelectionState.Normal;
                }
                _previousSelectedItem = _selectedItem;
            }
        }
        
        public void ScrollToOffset(double targetedOffset)
        {
            System.Windows.Media.Animation.DoubleAnimation animation = new System.Windows.Media.Animation.DoubleAnimation(LoopPanel.Offset, targetedOffset, new Duration(TimeSpan.FromSeconds(0.5)))
            {
                // As in ScrollToIndex, the animated value is dropped at the end, so Completed
                // stores the target as the offset.
                FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop,
                EasingFunction = new System.Windows.Media.Animation.QuinticEase()
                {
                    EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut
                }
            };
            animation.Completed += (s, o) =>
                                       {
                                           LoopPanel.Offset = targetedOffset;
                                       };
            LoopPanel.BeginAnimation(Norbezo.UiElements.Panels.LoopPanel.OffsetProperty, animation);
        }

        /// <summary>
        /// A touch that moved beyond the tolerance does nothing. In line view, tapping another tile
        /// scrolls to it and tapping the selected tile runs its TouchUpCommand. In other views the
        /// command runs at once.
        /// </summary>
        private void UIElement_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (ViewModel.SelectionState != ESelectionState.Selected)
                return;
            if (!_hasMoved)
            {
                if (ViewModel.VisualState == EVisualState.Line)
                {
                    int index = ViewModel.Applications.IndexOf((sender as ApplicationView).ViewModel);
                    if (index != _selectedItem)
                    {
                        ScrollToIndex(index);
                    }
                    else
                    {
                        (sender as ApplicationView).ViewModel.TouchUpCommand.Execute(null);
                    }
                }
                else
                {
                    (sender as ApplicationView).ViewModel.TouchUpCommand.Execute(null);
                }
            }
            _hasMoved = false;
        }

        /// <summary>
        /// Same tap rules as the touch handler, applied to mouse input.
        /// </summary>
        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel.SelectionState != ESelectionState.Selected)
                return;
            if (!_hasMoved)
            {
                if (ViewModel.VisualState == EVisualState.Line)
                {
                    int index = ViewModel.Applications.IndexOf((sender as ApplicationView).ViewModel);
                    if (index != _selectedItem)
                    {
                        ScrollToIndex(index);
                    }
                    else
                    {
                        (sender as ApplicationView).ViewModel.TouchUpCommand.Execute(null);
                    }
                }
                else
                {
                    (sender as ApplicationView).ViewModel.TouchUpCommand.Execute(null);
                }
            }
            _hasMoved = false;
        }

        public void Dispose()
        {
            // Runs only on the view's dispatcher thread. It detaches the navigation handler, the
            // items, the panel, the load handler and the view model.
            if (this.Dispatcher.CheckAccess())
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (ViewModel != null)
                        ViewModel.ApplicationNavigationRequested -= OnApplicationNavigationRequested;
                    ApplicationsItemsControl.ItemsSource = null;
                    LoopPanel = null;
                    Loaded -= this.OnLoad;
                    ViewModel = null;
                }));
        }

        ~CategoryView()
        {
            Dispose();
        }
        #endregion
    }
}
