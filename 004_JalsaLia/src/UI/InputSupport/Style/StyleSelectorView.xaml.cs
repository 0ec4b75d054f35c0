/*
 * OK and Cancel close this modal window with DialogResult true or false, which ShowDialog hands
 * back to its caller. Setting DialogResult throws unless the window was shown with ShowDialog.
 */
using System.Windows;

namespace JalsaLia.UI.InputSupport.Style
{
    /// <summary>
    /// StyleSelectorView.xaml の相互作用ロジック
    /// </summary>
    public partial class StyleSelectorView : Window
    {
        public StyleSelectorView()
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
