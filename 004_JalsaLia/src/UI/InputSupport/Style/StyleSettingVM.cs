/*
 * View model for editing the default style settings, a bag that maps each domain key to a chosen
 * style. A style is picked through the StyleSelector dialog and written back through StyleFactory
 * when saved. Both commands work on the same bag, and Style exposes it to bindings.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using JalsaLia.UI.Core.Util;
using TalbeRel;
using JalsaLia.Model.Style;

namespace JalsaLia.UI.InputSupport.Style
{
    /// <summary>
    /// スタイル設定VM
    /// </summary>
    public class StyleSettingVM : VMBase
    {
        /// <summary>
        /// 設定格納変数
        /// </summary>
        IKVBag _kvb;

        /// <summary>
        /// コマンドセット
        /// </summary>
        RelayCommandSet _cmdSet = new RelayCommandSet();
        

        public StyleSettingVM()
        {
            _kvb = new KVBag();
            // Starts from the factory's DefaultStyle, so the view opens showing the current
            // settings.
            _kvb.CopyFrom(StyleFactory.Instance.DefaultStyle);
        }

        /// <summary>
        /// デフォルトスタイル情報
        /// </summary>
        public IDictionary<string, string> Style
        {
            get
            {
                return _kvb;
            }
        }

        /// <summary>
        /// スタイル選択コマンド
        /// </summary>
        public ICommand SelectStyleCommand
        {
            get
            {
                return _cmdSet.GetCommand("SelectStyle", onSelectStyle);
            }
        }

        /// <summary>
        /// スタイル選択驚涅句
        /// </summary>
        /// <param name="par"></param>
        private void onSelectStyle(object par)
        {
            // The command parameter is the domain key; a null parameter does nothing.
            if (par == null)
            {
                return;
            }
            // StyleSelectorダイアログを表示する

            // ドメイン名
            string domain = par.ToString();


            // マネージャ経由でスタイル選択ダイアログ展開
            IAPIStringResult behaveResult = InputSupportManager.PopupDialog(InputSupportType.StyleSelector, domain, null, null);
            // A cancelled or failed dialog leaves the bag unchanged.
            if (behaveResult.Succeeded == false)
            {
                return;
            }
            // The chosen style is stored under the domain key. Style returns the same dictionary
            // instance, so raising the change notification is what makes bindings read it again.
            _kvb.SetValue(domain, behaveResult.Result);
            OnPropertyChanged("Style");
        }

        /// <summary>
        /// スタイル保存コマンド
        /// </summary>
        public ICommand SaveStyleCommand
        {
            get
            {
                return _cmdSet.GetCommand("SaveStyle", onSaveStyle);
            }
        }

        /// <summary>
        /// スタイル保存驚涅句
        /// </summary>
        /// <param name="par"></param>
        private void onSaveStyle(object par)
        {
            // The whole bag, including keys that were not changed, is passed to the factory for
            // saving.
            if (_kvb == null)
            {
                return;
            }
            // スタイルファクトリーを通じて保存
            StyleFactory.Instance.SaveDefaultStyleSetting(_kvb);
        }
    }
}
