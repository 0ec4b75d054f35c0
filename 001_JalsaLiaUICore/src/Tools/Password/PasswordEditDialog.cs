using System.Windows;

namespace JalsaLia.UI.Core.Tools.Password
{
    /// <summary>
    /// パスワード編集画面
    /// </summary>
    public partial class PasswordEditDialog : Window
    {
        public PasswordEditDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Here the visibility of the DockPanel around Password1, not of the box itself, decides
        /// which box gets first focus.
        /// </summary>
        private bool _firstActive = true;
        // パスワード入力に Focus を当てる為に、初回のみ行う他
        // 親の PleaseWaitDialog が新規作成時に Activated 状態する事もあるので
        private void Window_Activated(object sender, System.EventArgs e)
        {
            if (_firstActive)
            {
                _firstActive = false;

                // パスワード表示か非表示の状態に依存して Focus を当てる
                if (PwDock.Visibility == Visibility.Visible)
                    Password1.Focus();
                else
                    Password2.Focus();
            }
        }
    }
}
