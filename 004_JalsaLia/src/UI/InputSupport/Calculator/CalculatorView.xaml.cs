/*
 * Calculator dialog window: the submit and cancel buttons set DialogResult and close the window.
 * Key presses are turned into input text and passed to the KeyInputCommand of the CalculatorVM
 * found in DataContext.
 */
using System.Windows;
using System.Windows.Input;

namespace JalsaLia.UI.InputSupport.Calculator
{
    /// <summary>
    /// CalculatorView.xaml の相互作用ロジック
    /// </summary>
    public partial class CalculatorView : Window
    {
        public CalculatorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting DialogResult requires the window to have been opened with ShowDialog; otherwise
        /// WPF throws InvalidOperationException.
        /// </summary>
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

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            string input = string.Empty;
            // Top-row and keypad digits map to the same text, and both period keys give "."; the
            // keypad operators map to full-width symbols and Enter maps to "=". Any other key
            // returns before the command runs.
            switch (e.Key)
            {
                case Key.D0: case Key.NumPad0: input = "0";break;
                case Key.D1: case Key.NumPad1: input = "1"; break;
                case Key.D2: case Key.NumPad2: input = "2"; break;
                case Key.D3: case Key.NumPad3: input = "3"; break;
                case Key.D4: case Key.NumPad4: input = "4"; break;
                case Key.D5: case Key.NumPad5: input = "5"; break;
                case Key.D6: case Key.NumPad6: input = "6"; break;
                case Key.D7: case Key.NumPad7: input = "7"; break;
                case Key.D8: case Key.NumPad8: input = "8"; break;
                case Key.D9: case Key.NumPad9: input = "9";break;
                case Key.OemPeriod: input = "."; break;
                case Key.Add:input = "＋";break;
                case Key.Subtract:input = "－";break;    
                case Key.Multiply:input = "×";break;
                case Key.Divide:input = "÷"; break;
                case Key.Decimal:input = ".";break;
                case Key.Return:input = "=";break;
                case Key.Separator:return;
                default: return;
            }

            // If DataContext is not a CalculatorVM, the key is ignored.
            var vm = this.DataContext as CalculatorVM;
            if (vm != null)
            {
                vm.KeyInputCommand.Execute(input);
            }
        }
    }
}
