/*
 * Backs a text editing dialog in which Title and Text raise change notifications and two commands
 * open helper dialogs through InputSupportManager. CallExternalWindow maps a key string to a
 * dialog type and returns that dialog's result. The CallExternalTool command passes its parameter
 * as the key and appends a successful result to Text. The style setting command opens its dialog
 * and ignores what comes back.
 */
using System.Windows.Input;
using System.Windows;
using JalsaLia.UI.InputSupport.NodeSelector;
using JalsaLia.UI.InputSupport.Style;
using JalsaLia.UI.InputSupport.TextBoxSetting;
using JalsaLia.Model.Style;
using JalsaLia.UI.InputSupport.Paragraph;
using Microsoft.Win32;
using JalsaLia.Model;
using JalsaLia.UI.Core.Util;
using TalbeRel;
using System.Windows.Controls;
using JalsaLia.UI.InputSupport.Text;


namespace JalsaLia.UI.InputSupport.Text
{
    /// <summary>
    /// 文字列編集
    /// </summary>
    public class TextEditVM : VMBase
    {
        #region プロパティ
        private string _text = string.Empty;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        private string _title = string.Empty;


      
        #endregion

        #region コマンド
        /// <summary>
        /// Commands are fetched from this set by name; "StyleSetting" and "CallExternalTool" are
        /// the two names used here.
        /// </summary>
        private RelayCommandSet _cmdSet = new RelayCommandSet();
        public ICommand StyleSettingCommand
        {
            get
            {
                return _cmdSet.GetCommand("StyleSetting", onStyleSetting);
            }
        }

        private void onStyleSetting(object par)
        {
            // The result is discarded, so this dialog never changes Text.
            InputSupportManager.PopupDialog(InputSupportType.StyleSetting,"","",null);
        }

        public ICommand CallExternalToolCommand
        {
            get
            {
                return _cmdSet.GetCommand("CallExternalTool", onCallExternalCommand);
            }
        }

        

        private void onCallExternalCommand(object par)
        {
            // With no parameter there is no key, so nothing opens.
            if( par == null )
                return;
            // The parameter's ToString() is the key; a parameter of "電卓" opens the calculator
            // dialog.
            string key = par.ToString();
            IAPIStringResult result = CallExternalWindow(key);
            // Null comes back for a key that matches no case, as well as when the dialog itself
            // returns null.
            if( result == null )
                return;
            // The result is added after what the user has already typed, and only on success, so
            // a cancelled or failed dialog leaves Text as it was.
            if (result.Succeeded)
            {
                this.Text += result.Result;
            }
        }

        /// <summary>
        /// 外部ツールの呼び出し
        /// </summary>
        /// <param name="key">日付,時刻,文例,電卓,変数電卓</param>
        /// <returns>挿入文字列</returns>
        public IAPIStringResult CallExternalWindow(string key)
        {
            IAPIStringResult result = null;

            // Keys are compared exactly, so any string other than the five cases below, including
            // a differently spaced one, leaves result null.
            switch (key)
            {
                case "日付":
                    result = InputSupportManager.PopupDialog(InputSupportType.Date, "", "", null);
                    break;
                case "時刻":
                    result = InputSupportManager.PopupDialog(InputSupportType.Time, "", "", null);
                    break;
                case "文例":
                    result = InputSupportManager.PopupDialog(InputSupportType.Paragraph, "", "", null);
                    break;
                case "電卓":
                    result = InputSupportManager.PopupDialog(InputSupportType.Calculator, "", "", null);
                    break;
                case "変数電卓":
                    result = InputSupportManager.PopupDialog(InputSupportType.VariableCalculator, "", "", null);
                    break;
            }
            return result;
        }
    #endregion
    }
}
