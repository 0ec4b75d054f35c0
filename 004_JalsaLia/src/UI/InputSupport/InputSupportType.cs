using System.Runtime.InteropServices;

namespace JalsaLia.UI.InputSupport
{
    /// <summary>
    /// Members are numbered implicitly from 0 in declaration order, so inserting one renumbers
    /// every member after it. PopupDialog uses the value to choose which dialog opens.
    /// </summary>
    [ComVisible(false)]
    public enum InputSupportType
    {
        /// <summary>
        /// 【段落】
        /// </summary>
        Paragraph,
        /// <summary>
        /// 【テキスト】
        /// </summary>
        Text,
        /// <summary>
        /// 【テキストボックス】
        /// </summary>
        TextBox,
        /// <summary>
        /// 【日時】
        /// </summary>
        Date,
        /// <summary>
        /// 【時刻】
        /// </summary>
        Time,
        /// <summary>
        /// 【数値】
        /// </summary>
        Number,
        /// <summary>
        /// 【金額】
        /// </summary>
        Money,
        /// <summary>
        /// 【計算】
        /// </summary>
        Calculator,
        /// <summary>
        /// 変数計算
        /// </summary>
        VariableCalculator,
        /// <summary>
        /// シート選択
        /// </summary>
        SheetSelector,
        /// <summary>
        /// ノード選択
        /// </summary>
        NodeSelector,
        /// <summary>
        /// スタイル設定
        /// </summary>
        StyleSetting,
        /// <summary>
        /// スタイル選択
        /// </summary>
        StyleSelector,
        /// <summary>
        /// 計算式選択
        /// </summary>
        FormulaSelector
    }

}
