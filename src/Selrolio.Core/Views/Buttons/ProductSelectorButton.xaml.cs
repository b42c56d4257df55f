/*
 * A selectable button that plays a tick animation when it is selected and runs the base Execute
 * only after that animation completes. Deselecting runs the base Execute at once, unless the tick
 * is still playing; in that case the animation is stopped and no command runs. IsUnselectable
 * blocks the unselected-to-selected step. Once the template is applied, the storyboard is copied
 * from the "AnimateTick" resource and aimed at the "TickContainer" template part, and Execute
 * expects that copy to exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Selrolio.Common.Helpers;

namespace Selrolio.Core.Views.Buttons
{
    public class ProductSelectorButton : TouchButton
    {
        #region --------------------------------- DEPENDENCY PROPERTIES

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool),
                typeof(ProductSelectorButton), new PropertyMetadata(false));

        public static readonly DependencyProperty IsUnselectableProperty =
            DependencyProperty.Register("IsUnselectable", typeof(bool),
                typeof(ProductSelectorButton), new PropertyMetadata(false));

        #endregion

        #region --------------------------------- PROPERTIES

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsUnselectable
        {
            get { return (bool)GetValue(IsUnselectableProperty); }
            set { SetValue(IsUnselectableProperty, value); }
        }

        #endregion

        #region --------------------------------- PRIVATE MEMBERS

        /// <summary>
        /// A per-instance copy of the tick storyboard, set in OnApplyTemplate and used by Execute.
        /// </summary>
        private Storyboard tick;

        #endregion

        #region --------------------------------- PUBLIC METHODS

        public override async void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The storyboard setup is deferred to Background priority, so tick stays null until
            // this queued work runs.
            await Dispatcher.BeginInvoke(DispatcherPriority.Background,
                                         new Action(() =>
            {
                // Load storyboard from resource
                tick = ((Storyboard)FindResource("AnimateTick")).Clone();

                // Find container
                var container = (ContentControl)Template.FindName("TickContainer", this);

                // Completion, not the press, triggers the base Execute when selecting.
                tick.Completed += Tick_Completed;
                Storyboard.SetTarget(tick, container);
            }));
        }

        /// <summary>
        /// Runs the base Execute once the tick has played fully, so a selection only takes effect
        /// after the animation.
        /// </summary>
        private void Tick_Completed(object sender, EventArgs e)
        {
            base.Execute();
        }

        #endregion

        #region --------------------------------- PROTECTED METHODS

        protected override void Execute()
        {
            // Unselected and unselectable: the press is ignored, and because of the early return
            // IsSelected is not flipped.
            if (!IsSelected && IsUnselectable)
            {
                return;
            }

            // For example, an unselected button pressed twice quickly: the first press starts the
            // tick and sets IsSelected. The second press finds the clock Active, stops it and
            // clears IsSelected, so neither command runs.
            if (!IsSelected)
            {
                tick.Begin();
            }
            else if (tick.GetCurrentState() == ClockState.Active)
            {
                // Deselected before the tick ends: the select command has not run, so it is
                // cancelled and neither command runs.
                tick.Stop();
            }
            else
            {
                base.Execute();
            }

            // The flip happens in all three branches, so the visual selection changes at once
            // while the command may still be waiting on the tick.
            IsSelected = !IsSelected;
        }

        #endregion

        #region --------------------------------- CONSTRUCTORS

        static ProductSelectorButton()
        {
            // Makes the control look up a default style keyed to this type rather than the base
            // button's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProductSelectorButton),
                                                     new FrameworkPropertyMetadata(typeof(ProductSelectorButton)));
        }

        #endregion
    }
}
