/*
 * OK and Cancel close this modal window with DialogResult true or false, and ShowDialog returns
 * that value. WPF throws when DialogResult is set on a window not shown with ShowDialog.
 */
using System.Windows;

namespace JalsaLia.UI.InputSupport.VariableCalculator
{
    /// <summary>
    /// FormulaSelector.xaml の相互作用ロジック
    /// </summary>
    public partial class FormulaSelector : Window
    {
        public FormulaSelector()
        {
            InitializeComponent();
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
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
