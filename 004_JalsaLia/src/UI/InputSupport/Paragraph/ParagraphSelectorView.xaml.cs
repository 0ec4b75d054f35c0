/*
 * Dialog code-behind that hands the tree's selected item to ParagraphSelectorVM and closes with a
 * true or false dialog result.
 */
using System.Windows;

namespace JalsaLia.UI.InputSupport.Paragraph
{
    /// <summary>
    /// ParagraphSelectorView.xaml の相互作用ロジック
    /// </summary>
    public partial class ParagraphSelectorView : Window
    {
        public ParagraphSelectorView()
        {
            InitializeComponent();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // TreeView.SelectedItem cannot be bound, so the choice is handed to the view model here.
            var vm = this.DataContext as ParagraphSelectorVM;
            if (vm != null)
            {
                // A selection that is not an FSNodeBase clears the view model's item to null.
                vm.SelectedItem = e.NewValue as FSNodeBase;
            }
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns this value to the caller; the cancel button returns false
            // instead.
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
