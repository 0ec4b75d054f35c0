/*
 * Searches WPF element trees: down the visual tree for the first element of a requested type, up
 * through logical or visual parents for the nearest ancestor of a type, and through nested
 * ItemsControls for an item's container. The upward search relies on GetParentObject, which can
 * also be called on its own as an extension method.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace JalsaLia.UI.Core.Util
{
    public static class WPFUIUtil
    {
        /// <summary>
        /// 子に位置するDependencyObject型を求める
        /// </summary>
        /// <typeparam name="Type"></typeparam>
        /// <param name="target"></param>
        /// <returns></returns>
        public static Type GetChildDependencyObject<Type>(DependencyObject target) where Type : DependencyObject
        {
            DependencyObject current = target;

            // The target itself counts as a match, so a Button passed in when asking for Button
            // comes back unchanged.
            if (!(typeof(Type).IsInstanceOfType(current)))
            {
                DependencyObject child = null;

                // The search is depth-first in child order: the whole subtree of the first child
                // is searched before the second child, and the first hit ends the loop.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                {
                    child = GetChildDependencyObject<Type>(VisualTreeHelper.GetChild(current, i));

                    if (child != null)
                    {
                        current = child;
                        break;
                    }
                }
            }

            // With no match, current is still the target, which is not a Type, so the cast yields
            // null.
            return current as Type;
        }


        /// <summary>
        /// 引数の要素の親にあたるDependencyObject型を求める
        /// </summary>
        /// <typeparam name="Type"></typeparam>
        /// <param name="target"></param>
        /// <returns></returns>
        public static Type GetParentDependencyObject<Type>(DependencyObject target) where Type : DependencyObject
        {
            DependencyObject current = target;

            // Starts with the target itself and stops at the first match, or returns null once a
            // parent lookup gives null at the top of the tree.
            while (current != null && !(typeof(Type).IsInstanceOfType(current)))
            {
                current = current.GetParentObject();
            }
            return current as Type;
        }


        /// <summary>
        /// 親を取得する
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            if (child == null) return null;

            //handle content elements separately
            ContentElement contentElement = child as ContentElement;
            if (contentElement != null)
            {
                // For content elements the content host parent is tried first, then the logical
                // parent.
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null) return parent;

                FrameworkContentElement fce = contentElement as FrameworkContentElement;
                return fce != null ? fce.Parent : null;
            }

            //also try searching for parent in framework elements (such as DockPanel, etc)
            FrameworkElement frameworkElement = child as FrameworkElement;
            if (frameworkElement != null)
            {
                // The logical parent is preferred; an element without one falls through to its
                // visual parent.
                DependencyObject parent = frameworkElement.Parent;
                if (parent != null) return parent;
            }

            //if it's not a ContentElement/FrameworkElement, rely on VisualTreeHelper
            return VisualTreeHelper.GetParent(child);
        }


        /// <summary>
        /// itemcontrolに含まれるDependencyObjectの中でitemsにのDependencyObjectがどこに
        /// 含まれているかを返す
        /// </summary>
        /// <param name="itemscontrol"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static DependencyObject GetContainerFormObject(this ItemsControl itemscontrol, object obj)
        {
            DependencyObject item = null;

            // Finds the container only for a direct item whose container has been generated.
            item = itemscontrol.ItemContainerGenerator.ContainerFromItem(obj);

            //見つからなかったので、アイテムの中を検索する。
            if (item == null && itemscontrol.Items.Count > 0)
            {
                foreach (var childItem in itemscontrol.Items)
                {
                    // Every generated container that is itself an ItemsControl, such as a
                    // TreeViewItem, is searched recursively and the first container found is
                    // returned. Items whose containers are not generated are skipped.
                    var childItems = itemscontrol.ItemContainerGenerator.ContainerFromItem(childItem) as ItemsControl;
                    if (childItems != null)
                    {
                        item = GetContainerFormObject(childItems, obj);

                        if (item != null)
                        {
                            //見つかったらそこでブレーク
                            break;
                        }
                    }
                }
            }

            return item;
        }
    }
}
