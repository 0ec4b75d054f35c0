/*
 * Code-behind for a modal window: OK gives DialogResult true and Cancel gives false, the value
 * ShowDialog returns. It must be opened with ShowDialog, since WPF throws otherwise.
 */
using System.Windows;

namespace JalsaLia.UI.InputSupport.Time
{
    /// <summary>
    /// TimeView.xaml の相互作用ロジック
    /// </summary>
    public partial class TimeView : Window
    {
        public TimeView()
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
