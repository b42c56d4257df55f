using System.Windows;
using System.Windows.Controls;

namespace Norbezo.UiElements.Controls
{
    /// <summary>
    /// A scroll viewer whose vertical offset is a dependency property, so it can be set from code,
    /// bound or animated.
    /// </summary>
    public class AnimatedScrollViewer : ScrollViewer
    {
        public static readonly DependencyProperty MyVerticalOffsetProperty = DependencyProperty.Register(
            "MyVerticalOffset", typeof(double), typeof(AnimatedScrollViewer),
            new PropertyMetadata(0d, (d, e) => ((AnimatedScrollViewer)d).ScrollToVerticalOffset((double)e.NewValue)));

        /// <summary>
        /// Kept between 0 and the scrollable height, like the offset it sets.
        /// </summary>
        public double MyVerticalOffset
        {
            get { return (double)GetValue(MyVerticalOffsetProperty); }
            set { SetValue(MyVerticalOffsetProperty, System.Math.Max(0, System.Math.Min(value, ScrollableHeight))); }
        }
    }
}
