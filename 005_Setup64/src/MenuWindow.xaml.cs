/*
 * A click on any mode button copies that button's Tag into Mode and sets DialogResult true, which
 * closes the modal window. Closing the window any other way leaves Mode empty.
 */
using System.Windows;

namespace Setup64
{
    /// <summary>
    /// インストール方法の選択メニュー
    /// </summary>
    public partial class MenuWindow : Window
    {
        /// <summary>
        /// 選択されたモード（"x64" / "x86"）。キャンセル時は空文字
        /// </summary>
        public string Mode { get; private set; } = "";

        public MenuWindow()
        {
            InitializeComponent();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            Mode = (string)((FrameworkElement)sender).Tag;
            DialogResult = true;
        }
    }
}
