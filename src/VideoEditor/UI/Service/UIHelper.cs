/*
 * Searches the WPF visual tree for the first element of type T that passes a predicate. The search
 * goes upward through VisualTreeHelper.GetParent or downward depth-first through the children.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace VideoEditor
{
    /// <summary>Walks the visual tree to find the parents and children of an element.</summary>
    public static class UIHelper
    {
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            return FindVisualParent<T>(child, p => true);
        }

        public static T FindVisualParent<T>(DependencyObject child, Func<T, bool> match) where T : DependencyObject
        {
            // The search starts at the parent, so the child itself is never returned; a null child
            // yields null.
            var parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                var typed = parent as T;
                if (typed != null && match(typed))
                    return typed;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        public static T FindChild<T>(DependencyObject parent, Func<T, bool> match) where T : DependencyObject
        {
            if (parent == null)
                return null;
            // Pre-order search: each child is tested before its descendants, and child i's whole
            // subtree is searched before child i+1. The parent passed in is never tested.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var typed = child as T;
                if (typed != null && match(typed))
                    return typed;
                var found = FindChild(child, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            // Names are compared exactly and case-sensitively.
            return FindChild<T>(parent, p => p.Name == name);
        }
    }
}
