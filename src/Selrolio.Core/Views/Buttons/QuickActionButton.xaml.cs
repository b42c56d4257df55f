/*
 * A touch button with an Icon geometry property. It takes its look from a default style keyed to
 * its own type.
 */
using System.Windows;
using System.Windows.Media;
using Selrolio.Common.Helpers;

namespace Selrolio.Core.Views.Buttons
{
    public class QuickActionButton : TouchButton
    {
        #region --------------------------------- DEPENDENCY PROPERTIES

        /// <summary>
        /// Registered without metadata, so Icon defaults to null until a style or binding sets it.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(StreamGeometry), typeof(QuickActionButton));

        #endregion

        #region --------------------------------- PROPERTIES

        public StreamGeometry Icon
        {
            get { return (StreamGeometry)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        #endregion

        #region --------------------------------- CONSTRUCTORS

        static QuickActionButton()
        {
            // Without this override, the control would use the base button's style and ignore any
            // template made for this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuickActionButton),
                new FrameworkPropertyMetadata(typeof(QuickActionButton)));
        }

        #endregion
    }
}
