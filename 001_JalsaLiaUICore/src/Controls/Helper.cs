using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace JalsaLia.UI.Core.Controls {
    /// <summary>
    /// User interface utilities.
    /// </summary>
    public static class Helper {

        /// <summary>
        /// Get first visual child of type T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T GetVisualChild<T>(Visual parent) where T :
                       System.Windows.Media.Visual {
            // Depth-first search. Each child's subtree is searched before the next sibling.
            // Returns null when no descendant is a T.
            T child = default(T);
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++) {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null) {
                    child = Helper.GetVisualChild<T>(v);
                }
                if (child != null) {
                    break;
                }
            }

            return child;

        }

        /// <summary>
        /// Parent allows us to seach up the visual tree to find the 
        /// a parent of typeof T.  This is useful for creating
        /// very reusable, intuitive controls and for demystifying
        /// some wpf concepts.
        /// </summary>
        public static T FindVisualParent<T>(UIElement element)
                                        where T : UIElement {
            // Starts with the element itself, so it is returned if it is already a T.
            UIElement parent = element;
            while (parent != null) {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null) {
                    return correctlyTyped;
                }

                // A parent that is not a UIElement becomes null, which ends the search.
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// Find DependencyObject by it name in below ele structure
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static System.Windows.DependencyObject FindPartByName(System.Windows.DependencyObject ele, string name) {
            if (ele == null) {
                return null;
            }

            // name must not be null. The element itself is checked before its descendants.
            if (name.Equals(ele.GetValue(FrameworkElement.NameProperty))) {
                return ele;
            } else {
                System.Windows.DependencyObject child = null;
                // Depth-first search. The first match in child order wins.
                int numVisuals = VisualTreeHelper.GetChildrenCount(ele);
                for (int i = 0; i < numVisuals; i++) {
                    System.Windows.DependencyObject v = VisualTreeHelper.GetChild(ele, i);
                    if ((child = FindPartByName(v, name)) != null) {
                        return child;
                    }
                }
            }
            return null;
        }

    }
}
