/*
 * Provides the final-validation button, which can be dragged sideways by touch as well as tapped.
 * WPF manipulation events move it through a translate transform, measured against its nearest
 * visual parent. Any real drag sets the view model's IsManipulated, so a tap that ends a drag does
 * not send CommandValidated. The view model comes in by MEF import and lives in DataContext.
 * Because the part is NonShared, each import gets its own button.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Selrolio.Common.Helpers;
using Selrolio.Core.Mediator;
using Selrolio.Core.ViewModels.Buttons;
using Prism.Events;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Selrolio.Core.Views.User
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]

    public class FinalValidationButton : TouchButton
    {
        private TransformGroup _transformGroup;
        private TranslateTransform _translateTransform;

        static FinalValidationButton()
        {
            // Makes the theme style keyed on this type apply, instead of the TouchButton style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FinalValidationButton), new FrameworkPropertyMetadata(typeof(FinalValidationButton)));
        }

        public FinalValidationButton()
        {
            // Without this, WPF raises none of the Manipulation events handled below.
            this.IsManipulationEnabled = true;

            this._transformGroup = new TransformGroup();
            this._translateTransform = new TranslateTransform();

            this._transformGroup.Children.Add(this._translateTransform);
            // All drag movement goes through this one translate transform.
            this.RenderTransform = this._transformGroup;

            this.Loaded += OnLoaded;
        }

        [Import]
        public FinalValidationButtonViewModel ViewModel
        {
            get
            {
                return this.DataContext as FinalValidationButtonViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Handlers are attached on Loaded; a view loaded again detaches them first, so each is
            // attached once.
            this.ManipulationDelta -= this.OnManipulationDelta;
            this.ManipulationStarting -= this.OnManipulationStarting;
            this.ManipulationCompleted -= this.OnManipulationCompleted;
            this.ManipulationDelta += this.OnManipulationDelta;
            this.ManipulationStarting += this.OnManipulationStarting;
            this.ManipulationCompleted += this.OnManipulationCompleted;
        }

        void OnFinalValidationClick()
        {
            if(!this.ViewModel.IsManipulated)
            {
                CommandMediator.Instance.NotifyColleagues(CommandMediator.ViewModelMessages.CommandValidated, null);
            }

            this.ViewModel.IsManipulated = false;
        }

        private void OnManipulationCompleted(object sender, ManipulationCompletedEventArgs manipulationCompletedEventArgs)
        {
            manipulationCompletedEventArgs.Handled = true;
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs manipulationStartingEventArgs)
        {
            // Deltas are measured in the parent's coordinate space, so moving the button does not
            // shift its own frame of reference.
            manipulationStartingEventArgs.ManipulationContainer = FindParent<UIElement>(this);
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs manipulationDeltaEventArgs)
        {
            var delta = manipulationDeltaEventArgs.DeltaManipulation.Translation;

            // The clamp runs before the new delta is applied. An offset beyond ±900 snaps back to
            // ±850; for example, X = 920 becomes 850 and X = -905 becomes -850.
            if (Math.Abs(this._translateTransform.X) > 900)
            {
                this._translateTransform.X = Math.Sign(this._translateTransform.X) * 850;
            }

            // Movements of 1 unit or less are ignored, so small touch jitter during a tap neither
            // moves the button nor counts as a drag.
            if (Math.Abs(delta.X) > 1)
            {
                this._translateTransform.X += delta.X;
                this.ViewModel.IsManipulated = true;
            }

            manipulationDeltaEventArgs.Handled = true;
        }

        /// <summary>
        /// Walks up the visual tree recursively, skipping the child itself. Returns the first
        /// ancestor of type T, or null when the root is reached without one.
        /// </summary>
        public static T FindParent<T>(DependencyObject child)
      where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null)
                return null;

            //check if the parent matches the type we're looking for
            var parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return FindParent<T>(parentObject);
        }
    }
}
