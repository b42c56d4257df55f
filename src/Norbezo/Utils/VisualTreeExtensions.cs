using System.Windows;
using System.Windows.Media;

namespace Norbezo.Utils
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The first descendant of the given type, depth first; null when there is none.
        /// </summary>
        public static T GetChildOfType<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as T ?? child.GetChildOfType<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
