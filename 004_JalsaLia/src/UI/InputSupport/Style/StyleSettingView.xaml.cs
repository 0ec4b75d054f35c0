/*
 * Closes a modal window from OK or Cancel with DialogResult true or false. OK first runs the view
 * model's save command, so only OK saves. A DataContext that is not a StyleSettingVM skips the
 * save, yet OK still returns true.
 */
using System.Windows;

namespace JalsaLia.UI.InputSupport.Style
{
    /// <summary>
    /// StyleSettingView.xaml の相互作用ロジック
    /// </summary>
    public partial class StyleSettingView : Window
    {
        public StyleSettingView()
        {
            InitializeComponent();
        }

        private void SubmitButton_Click(object sender, RoutedEventArgs e)
        {
            // OK で選んだ既定スタイルを保存する
            var vm = this.DataContext as StyleSettingVM;
            if (vm != null)
            {
                vm.SaveStyleCommand.Execute(null);
            }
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
