using System;
using System.Runtime.InteropServices;
using JalsaLia.UI.InputSupport;


namespace JalsaLia.UI.ValnoTo
{
    /// <summary>
    /// MS-Officeアドオンが、UnManagedプロジェクトから呼ばれることを明示する
    /// </summary>
    [ComVisible(true)]
    [Guid("E46ABE80-2376-4404-BDD9-645650B7F15C")]
    public interface IDocumentAdapter
    {

        /// <summary>
        /// 変数から値を検索する
        /// </summary>
        /// <param name="keyString">文書指標文字列</param>
        /// <param name="hensuu">文書内変数</param>
        /// <param name="value">結果</param>
        /// <returns>0:正常終了、1:異常終了</returns>
        int GetValue(string keyString, string hensuu, ref string value);

        /// <summary>
        /// 変数から値を編集する
        /// </summary>
        /// <param name="keyString">文書指標文字列</param>
        /// <param name="hensuu">文書内変数</param>
        /// <param name="value">結果</param>
        /// <returns>0:正常終了、1:異常終了</returns>
        int EditValue(string keyString, string hensuu, ref string value);

        /// <summary>
        /// 変数を見つける
        /// </summary>
        /// <param name="keyString"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        int SelectValue(string keyString, ref string value);

        /// <summary>
        /// グローバルな、入力支援用テキストパラメタ
        /// </summary>
        /// <returns></returns>
        ITextBoxContext GetTextBoxSetting();

    }


}
