using System.Windows;
using System.Windows.Controls;
using Norbezo.Utils;

namespace Norbezo.Extensions
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Whether a point in screen coordinates lies on the control; false while the control is
        /// not shown.
        /// </summary>
        public static bool ScreenPointInControl(this FrameworkElement control, Point screenPoint)
        {
            if (control == null || PresentationSource.FromVisual(control) == null)
            {
                return false;
            }
            var point = control.PointFromScreen(screenPoint);
            return point.X >= 0 && point.Y >= 0 && point.X <= control.ActualWidth && point.Y <= control.ActualHeight;
        }

        /// <summary>
        /// The bounds of the item's container within the list's scrolled content (so Top is
        /// comparable with the scroll viewer's VerticalOffset); null when it has no container.
        /// </summary>
        public static Rect? ListBoxItemBoundsFromObject(this object item, ListBox listBox)
        {
            var container = listBox.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            var presenter = listBox.GetChildOfType<ItemsPresenter>();
            if (container == null || presenter == null || !container.IsDescendantOf(presenter))
            {
                return null;
            }
            return container.TransformToAncestor(presenter).TransformBounds(new Rect(0, 0, container.ActualWidth, container.ActualHeight));
        }
    }
}
