using System.Windows;
using System.Windows.Media;

namespace FleetServerManager
{
    public static class VisualTreeHelpers
    {
        /// <summary>
        /// The first descendant of type T, depth first, with the name where one is given.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string name = null) where T : FrameworkElement
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as T;
                if (found != null && (name == null || found.Name == name))
                    return found;

                found = FindChild<T>(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The nearest ancestor of type T.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return (T)parent;
        }
    }
}
