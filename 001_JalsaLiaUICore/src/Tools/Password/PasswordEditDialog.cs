/*
 * Code-behind for the change-password window, copying each PasswordBox into PasswordEditVM because
 * PasswordBox.Password cannot be bound: Password1 feeds OldPassword, Password2 feeds InputPassword
 * and Password3 feeds ConfirmPassword. On first activation only, focus goes to Password1 when
 * PwDock is visible and to Password2 otherwise. Only Password1 is refilled from the view model
 * when it becomes visible again.
 */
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

        // PasswordBox.Password はバインドできないので、入力した値をビューモデルに渡す
        private void Password1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The cast yields null when DataContext is another PasswordBaseVM subclass such as
            // PasswordAuthVM, and the typed value is then not stored.
            var vm = this.DataContext as PasswordEditVM;
            if (vm != null)
                vm.OldPassword = Password1.Password;
        }

        private void Password2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PasswordEditVM;
            if (vm != null)
                vm.InputPassword = Password2.Password;
        }

        private void Password3_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PasswordEditVM;
            if (vm != null)
                vm.ConfirmPassword = Password3.Password;
        }

        // パスワード表示中に TextBox で入力した古いパスワードを、非表示に戻した PasswordBox に引き継ぐ
        private void Password1_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = this.DataContext as PasswordEditVM;
            // The ?? covers OldPassword still being null before any typing; the comparison avoids
            // a reassignment that would loop back through Password1_PasswordChanged with the same
            // text.
            if (vm != null && Password1.IsVisible && Password1.Password != (vm.OldPassword ?? string.Empty))
                Password1.Password = vm.OldPassword ?? string.Empty;
        }
    }
}
