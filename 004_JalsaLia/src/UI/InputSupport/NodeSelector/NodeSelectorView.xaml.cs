/*
 * Dialog code-behind that passes the tree selection to its view model and closes with a true or
 * false dialog result.
 */
using System.Windows;

namespace JalsaLia.UI.InputSupport.NodeSelector
{
    /// <summary>
    /// NodeSelectorView.xaml の相互作用ロジック
    /// </summary>
    public partial class NodeSelectorView : Window
    {
        public NodeSelectorView()
        {
            InitializeComponent();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // TreeView.SelectedItem cannot be bound, so the choice is handed to the view model here.
            var vm = this.DataContext as NodeSelectorVM;
            if (vm != null)
            {
                // An item that is not an ElementNodeBase sets the selection to null.
                vm.SelectedNode = e.NewValue as ElementNodeBase;
            }
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            // This becomes the return value of ShowDialog, so the caller gets true only from the
            // submit button.
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
