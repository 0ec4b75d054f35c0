/*
 * View model for setting or changing a password. OK succeeds when two conditions hold: the old
 * password matches the stored authentication data, checked only if such data exists, and the new
 * password equals its confirmation.
 */
using TalbeRel.Authentication;

namespace JalsaLia.UI.Core.Tools.Password
{
    /// <summary>
    /// Password変更のViewModelクラス
    /// </summary>
    public class PasswordEditVM : PasswordBaseVM
    {
        public PasswordEditVM()
            : base()
        { }

        public PasswordEditVM( string password )
            : base( password )
        { }
        
        public PasswordEditVM( IAuthentication auth )
            : base( auth )
        { }

        protected override void InitVM()
        {
            this.Title = "パスワード設定";
            this.Message = "パスワードを入力してください";
        }

        protected override bool Authenticate( out string message )
        {
            message = string.Empty;

            // AuthenticationDataが未設定状態は認証を行わない
            if (this.AuthenticationRequired)
            {
                if ( !this.AuthenticationData.Authenticate( this.OldPassword ) )
                {
                    // 古いパスワードが誤っていないか
                    message = "古いパスワードが誤っています";
                    return false;
                }
            }

            // string.Equals treats two nulls as equal, so leaving both new fields untouched
            // passes, while an empty entry against a still-null field fails.
            if (string.Equals(this.InputPassword, this.ConfirmPassword) == false)
            {
                // 新しいパスワードの一致確認
                message = "新しいパスワードの入力が一致しません";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only OldPassword is re-raised; InputPassword and ConfirmPassword get no notification
        /// here.
        /// </summary>
        protected override void ChangedShowPassword()
        {
            // 見てなくても表示形式を更新する為に PropertyChanged を呼んでおく
            this.OnPropertyChanged("OldPassword");
        }

        public string OldPassword
        {
            get;
            set;
        }

        public string ConfirmPassword
        {
            get;
            set;
        }
    }
}
