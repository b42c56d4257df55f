/*
 * A touch button with its own default style, a TextMargin property for its text, and an attached
 * Whizz flag. Any element can carry the flag through the static SetWhizz and GetWhizz accessors.
 */
using System.Windows;
using Selrolio.Common.Helpers;

namespace Selrolio.Core.Views.Buttons
{
    public class ValidationButton : TouchButton
    {
        #region --------------------------------- CONSTRUCTORS

        static ValidationButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ValidationButton),
                                                     new FrameworkPropertyMetadata(typeof(ValidationButton)));
        }

        #endregion

        #region --------------------------------- DEPENDENCY PROPERTIES

        /// <summary>
        /// Registered as attached, so the flag can be set on any DependencyObject, not only on this
        /// button, and it defaults to false.
        /// </summary>
        public static readonly DependencyProperty WhizzProperty =
            DependencyProperty.RegisterAttached("Whizz", typeof(bool),
                typeof(ValidationButton),
                new PropertyMetadata(false));

        /// <summary>
        /// TextMargin defaults to a zero Thickness.
        /// </summary>
        public static readonly DependencyProperty TextMarginProperty =
            DependencyProperty.Register("TextMargin", typeof(Thickness), typeof(ValidationButton),
                new PropertyMetadata(default(Thickness)));

        #endregion

        #region --------------------------------- PUBLIC METHODS

        /// <summary>
        /// These static Set and Get methods follow the naming WPF requires for the attached
        /// property syntax ValidationButton.Whizz in XAML.
        /// </summary>
        public static void SetWhizz(DependencyObject element, bool value)
        {
            element.SetValue(WhizzProperty, value);
        }

        public static bool GetWhizz(DependencyObject element)
        {
            // The cast is valid because the property is typed bool with a false default, so an
            // unset element returns false.
            return (bool)element.GetValue(WhizzProperty);
        }

        #endregion

        #region --------------------------------- PROPERTIES

        public Thickness TextMargin
        {
            get { return (Thickness)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }

        #endregion
    }
}
