using System.Windows;
using System.Windows.Controls;

namespace JalsaLia.UI.Core.Controls
{
    /// <summary>
    /// Custom ListView that scrolls item into view in 2 situations
    /// 1. When item become selected (using item or mouse) 
    /// 2. When item is selected and we control becomes visible
    /// </summary>
    public class AutoScrollListView : ListView
    {
        /// <summary>
        /// Default ctr
        /// </summary>
        public AutoScrollListView()
        {
            this.SelectionChanged += new SelectionChangedEventHandler(SelectionChangedHandler);
            this.Loaded += new RoutedEventHandler(LoadedHandler);
            // A list loaded while hidden scrolls once it becomes visible (case 2 above).
            this.IsVisibleChanged += delegate { LoadedHandler(this, null); };
        }

        /// <summary>
        /// Covers a selection made before the list loaded, so the selected entry is in view once
        /// the list is shown.
        /// </summary>
        private void LoadedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.IsVisible && this.SelectedItem != null)
                {
                    // Forces a layout pass so the item containers exist before ScrollIntoView
                    // looks for the selected item.
                    this.UpdateLayout();
                    this.ScrollIntoView(this.SelectedItem);
                }
            }
            catch
            {
                // Adding this to prevent any issues before this gets formed....
            }
        }

        private void SelectionChangedHandler(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedItem is null when the selection was cleared, and a hidden list has no
                // layout to scroll.
                if (e.AddedItems != null && this.SelectedItem != null && this.IsVisible)
                {
                    this.UpdateLayout();
                    this.ScrollIntoView(this.SelectedItem);
                }
            }
            catch
            {
                // Adding this to prevent any issues before this gets formed....
            }
        }
    }
}
