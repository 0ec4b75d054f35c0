/*
 * Dialog view model for text box settings. Each edited property reads and writes a private
 * TextBoxContext and raises a change notification, so the dialog edits that context in place.
 * IsHorizontal is not stored but is the negation of IsVertical. The context starts with
 * TextBoxContext's defaults.
 */
using System.Windows;
using JalsaLia.UI.Core.Util;

namespace JalsaLia.UI.InputSupport.TextBoxSetting
{
    /// <summary>
    /// テキストボックス設定のビューモデル。
    /// </summary>
    public class TextBoxSettingVM : VMBase, ITextBoxContext
    {
        #region ダイアログで編集する項目
        /// <summary>
        /// テキストボックスの左側の座標
        /// </summary>
        public int Left
        {
            get
            {
                return _ctx.Left;
            }
            set
            {
                // Writes straight into the context; the previous value is not kept.
                _ctx.Left = value;
                OnPropertyChanged("Left");
            }

        }

        /// <summary>
        /// テキストボックスの上側の座標
        /// </summary>
        public int Top
        {
            get
            {
                return _ctx.Top;
            }
            set
            {
                _ctx.Top = value;
                OnPropertyChanged("Top");
            }

        }

        /// <summary>
        /// テキストボックスの幅
        /// </summary>
        public int Width
        {
            get
            {
                return _ctx.Width;
            }
            set
            {
                _ctx.Width = value;
                OnPropertyChanged("Width");
            }

        }
        /// <summary>
        /// テキストボックスの高さ
        /// </summary>
        public int Height
        {
            get
            {
                return _ctx.Height;
            }
            set
            {
                _ctx.Height = value;
                OnPropertyChanged("Height");
            }
        }
        /// <summary>
        /// テキストボックスの枠
        /// </summary>
        public bool Border
        {
            get
            {
                return _ctx.Border;
            }
            set
            {
                _ctx.Border = value;
                OnPropertyChanged("Border");
            }
        }

        /// <summary>
        /// 縦書き指定
        /// </summary>
        public bool IsVertical
        {
            get
            {
                return _ctx.IsVertical;
            }
            set
            {
                _ctx.IsVertical = value;
                OnPropertyChanged("IsVertical");
                // IsHorizontal is derived from IsVertical, so both names are raised for one
                // change.
                OnPropertyChanged("IsHorizontal");
            }
        }
        /// <summary>
        /// 横書き指定
        /// </summary>
        public bool IsHorizontal
        {
            get
            {
                return !_ctx.IsVertical;
            }
            set
            {
                // Routed through IsVertical so that both notifications fire; setting IsHorizontal
                // to true stores IsVertical false and raises "IsVertical" and "IsHorizontal".
                this.IsVertical = !value;
            }
        }
 
        /// <summary>
        /// テキスト
        /// </summary>
        public string Text
        {
            get
            {
                return _ctx.Text;
            }
            set
            {
                // Text also lives only in the context, so its current value is whatever was last
                // set here or the empty default.
                _ctx.Text = value;
                OnPropertyChanged("Text");
            }
        }
        #endregion

        #region コマンドセット
        private RelayCommandSet _cmdSet = new RelayCommandSet();
        /// <summary>
        /// Created with defaults of (10, 10), 100 by 20, horizontal layout and empty text; every
        /// property above reads from and writes to this one instance.
        /// </summary>
        private TextBoxContext _ctx = new TextBoxContext();

        #endregion
    }
}
