using System.Windows;
using System.Windows.Controls;

namespace JalsaLia.UI.Core.Controls
{
    /// <summary>
    /// Auto scroll Data grid
    /// </summary>
    public class AutoScrollDataGrid : System.Windows.Controls.DataGrid
    {
        /// <summary>
        /// Default ctr
        /// </summary>
        public AutoScrollDataGrid()
        {
            this.SelectionChanged += new SelectionChangedEventHandler(SelectionChangedHandler);
            this.Loaded += new RoutedEventHandler(LoadedHandler);
        }

        private void LoadedHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded covers a selection made before the grid was shown, so the selected row is
                // brought into view once the grid appears.
                if (IsVisible && SelectedItem != null)
                {
                    // Forces a layout pass so the rows exist before ScrollIntoView looks for the
                    // selected item.
                    UpdateLayout();
                    ScrollIntoView(SelectedItem);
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
                // SelectedItem is null when the selection was cleared, so there is nothing to
                // scroll to.
                if (e.AddedItems != null && SelectedItem != null && IsVisible)
                {
                    UpdateLayout();
                    ScrollIntoView(SelectedItem);
                }
            }
            catch
            {
                // Adding this to prevent any issues before this gets formed....
            }
        }
    }
}
