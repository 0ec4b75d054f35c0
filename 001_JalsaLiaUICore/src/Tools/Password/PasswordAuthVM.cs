/*
 * Holds the password dialog state and OK logic shared by the entry and change view models. A
 * constructor picks the authentication object (none, one built from a plain password, or one
 * supplied); Init then decides whether checking against stored data is required and calls the
 * subclass InitVM for title and message. OkCmd runs the subclass Authenticate and then the
 * optional ExtendCheck. Either failure only sets ErrorMessage, which moves State to Retry. Success
 * sets DialogResult and closes the window passed as the command parameter.
 */
using JalsaLia.UI.Core.Util;
using TalbeRel.Authentication;
using System.Windows;
using System.Windows.Input;


namespace JalsaLia.UI.Core.Tools.Password
{
    /// <summary>
    /// パスワード認証の ViewModel クラス
    /// </summary>
    public abstract class PasswordBaseVM : VMBase
    {
        /// <summary>
        /// Called from Init inside the base constructor, so overrides run before the derived
        /// constructor body; the overrides here set Title and Message.
        /// </summary>
        protected abstract void InitVM();
        /// <summary>
        /// Returns false with a user-facing text in message when the input is rejected; OnOkCmd
        /// then shows that text through ErrorMessage.
        /// </summary>
        protected abstract bool Authenticate(out string message);
        /// <summary>
        /// Invoked by the IsShowPassword setter after its own change notification, so a subclass
        /// can re-raise the property bound to the visible text input.
        /// </summary>
        protected abstract void ChangedShowPassword();
        
        private bool _isShowPassword = false;
        private string _errorMessage = null;
        private PasswordEditState _state = PasswordEditState.Init;

        public PasswordBaseVM()
        {
            this.Init(null);
        }

        public PasswordBaseVM( string password )
        {
            var auth = new TalbeRel.Authentication.PasswordAuthentication();
            auth.SetPassword( password );
            this.Init( auth );
        }

        public PasswordBaseVM( IAuthentication auth )
        {
            this.Init( auth );
        }

        /// <summary>
        /// No auth object, or one whose DataExists is false, leaves AuthenticationRequired false,
        /// and the Authenticate overrides then skip the stored-password comparison; the object is
        /// kept in AuthenticationData either way.
        /// </summary>
        private void Init(IAuthentication auth)
        {
            if (auth == null)
            {
                this.AuthenticationRequired = false;
            }
            else if (auth.DataExists)
            {
                this.AuthenticationRequired = true;
            }
            else
            {
                this.AuthenticationRequired = false;
            }
            this.AuthenticationData = auth;

            InitVM();

        }

        /// <summary>
        /// 認証の要求
        /// </summary>
        public bool AuthenticationRequired { get; private set; }

        /// <summary>
        /// パスワードを見せるか
        /// </summary>
        public bool IsShowPassword
        {
            get
            {
                return  _isShowPassword;
            }
            set
            {
                _isShowPassword = value;
                this.OnPropertyChanged("IsShowPassword");
                this.ChangedShowPassword();
            }
        }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                // Any assignment, even null or empty, moves State to Retry, and State is never set
                // back to Init anywhere in this class.
                _errorMessage = value;
                this.State = PasswordEditState.Retry;
                this.OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// インターフェース制御用の状態コード
        /// </summary>
        public PasswordEditState State
        {
            get
            {
                return _state;
            }
            private set
            {
                _state = value;
                this.OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 入力パスワード
        /// </summary>
        public string InputPassword { get; set; }

        /// <summary>
        /// 認証用データオブジェクト
        /// </summary>
        protected IAuthentication AuthenticationData { get; set; }

        /// <summary>
        /// OK ボタン押下時の処理
        /// </summary>
        private RelayCommand _okCmd;
        public ICommand OkCmd
        {
            get
            {
                if (_okCmd == null)
                    _okCmd = new RelayCommand(OnOkCmd);
                return _okCmd;
            }
        }

        /// <summary>
        /// パスワード入力OK押下時の処理
        /// </summary>
        /// <param name="par"></param>
        private void OnOkCmd( object par )
        {
            Window window = par as Window;

            string msg;
            if ( !this.Authenticate( out msg ) )
            {
                this.ErrorMessage = msg;
                return;
            }

            // ExtendCheck runs only after Authenticate has passed, receives the entered
            // InputPassword, and reuses msg for its own failure text.
            if (this.ExtendCheck != null && !this.ExtendCheck(this.InputPassword, out msg))
            {
                this.ErrorMessage = msg;
                return;
            }

            try
            {
                window.DialogResult = true;
            }
            catch
            {
                // ダイアログ表示とは別スレッドの可能性もあるので
                // DialogResult の設定に関しては無視するようにする
            }
            // Close runs whether or not setting DialogResult threw.
            window.Close();
        }
        /// <summary>
        /// Optional extra rule on the entered password; null means no extra check, and as a field
        /// it raises no change notification.
        /// </summary>
        public ExtendCheckCallback ExtendCheck;
    }

    /// <summary>
    /// Password認証のViewModelクラス
    /// </summary>
    public class PasswordAuthVM : PasswordBaseVM
    {
        public PasswordAuthVM()
            : base()
        { }

        public PasswordAuthVM( string password )
            : base(password)
        { }

        public PasswordAuthVM( IAuthentication auth )
            : base(auth)
        { }

        protected override void InitVM()
        {
            this.Title = "パスワード認証";
            this.Message = "パスワードを入力してください";
        }

        protected override bool Authenticate( out string message )
        {
            message = string.Empty;

            // Without stored data, any input, including null, is accepted.
            if ( this.AuthenticationRequired )
            {
                if ( !this.AuthenticationData.Authenticate( this.InputPassword ) )
                {
                    message = "パスワードの入力が誤っています";
                    return false;
                }
            }
            return true;
        }

        protected override void ChangedShowPassword()
        {
            // 見てなくても表示形式を更新する為に PropertyChanged を呼んでおく
            this.OnPropertyChanged("InputPassword");
        }
    }
}
