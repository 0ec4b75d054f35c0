/*
 * Window code-behind that keeps the password entry and a PasswordBaseVM in step by hand, since
 * PasswordBox.Password cannot be bound: each change in Password1 is copied to InputPassword, and
 * when Password1 becomes visible again the view model's value is copied back into it.
 */
using System.Windows;
using System.Windows.Controls;
namespace JalsaLia.UI.Core.Tools.Password
{
    /// <summary>
    /// パスワード認証画面
    /// </summary>
    public partial class PasswordAuthDialog : Window
    {
        public PasswordAuthDialog()
        {
            InitializeComponent();
        }

        private bool _firstActive = true;
        // パスワード入力に Focus を当てる為に、初回のみ行う他
        // 親の PleaseWaitDialog が新規作成時に Activated 状態する事もあるので
        private void Window_Activated(object sender, System.EventArgs e)
        {
            if(_firstActive)
            {
                _firstActive = false;

                // パスワード表示か非表示の状態に依存して Focus を当てる
                if (Password1.Visibility == Visibility.Visible)
                    Password1.Focus();
                else
                    Password2.Focus();
            }
        }

        // PasswordBox.Password はバインドできないので、入力した値をビューモデルに渡す
        private void Password1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PasswordBaseVM;
            if (vm != null)
                vm.InputPassword = Password1.Password;
        }

        // パスワード表示中に TextBox で入力した値を、非表示に戻した PasswordBox に引き継ぐ
        private void Password1_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = this.DataContext as PasswordBaseVM;
            // InputPassword stays null until something is typed, while Password is never null,
            // hence the ?? in both places; the inequality check skips a reassignment that would
            // only send the same text back through PasswordChanged.
            if (vm != null && Password1.IsVisible && Password1.Password != (vm.InputPassword ?? string.Empty))
                Password1.Password = vm.InputPassword ?? string.Empty;
        }
    }
}
