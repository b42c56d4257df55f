/*
 * A control that runs its bound Command with CommandParameter when a touch is lifted over it, but
 * only if the command can run. The theme style of each derived button gives its look.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Selrolio.Common.Helpers
{
    /// <summary>
    /// A control that runs its Command when it is tapped. Its look comes from the theme style of
    /// each derived button.
    /// </summary>
    public class TouchButton : Control
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(TouchButton), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(TouchButton), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            // Marking the touch-up handled keeps ordinary handlers on parent elements from acting
            // on the same tap.
            e.Handled = true;
            Execute();
        }

        /// <summary>
        /// Derived buttons can override this. A null command, or one whose CanExecute returns
        /// false, does nothing.
        /// </summary>
        protected virtual void Execute()
        {
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
