/*
 * A COM-visible adapter resolves variable expressions for a host document into text values. Each
 * public method splits the variable into a body and a style, then answers from a per-key
 * DocumentDataSource or opens an input-support dialog. It returns 0 with the value in the ref
 * argument, or -1 on failure or cancellation. Bodies starting with "＃" bypass the document source
 * in EditValue. "今日" is rendered locally as today's date.
 */
using System.Runtime.InteropServices;
using JalsaLia.UI.InputSupport;
using JalsaLia.UI.InputSupport.TextBoxSetting;
using TalbeRel;
using JalsaLia.Model.Style;

namespace JalsaLia.UI.ValnoTo
{
    /// <summary>
    /// The ProgId, the fixed Guid and the ClassInterfaceType.None setting expose the class to COM
    /// clients only through IDocumentAdapter.
    /// </summary>
    [ProgId("ValnoTo.DocumentAdapter")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E6C78086-AC9E-418C-BFDA-A4FD6C5E6594")]
    public class DocumentAdapter : IDocumentAdapter
    {
        /// <summary>
        /// Holds the most recently loaded data source, reused while calls keep the same key.
        /// </summary>
        private IDocumentDataSource _ds = null;

        /// <summary>
        /// The data source is cached per key, and keys are compared case-insensitively. A
        /// constructor failure is swallowed and leaves no source, not the earlier one.
        /// </summary>
        private IDocumentDataSource getDocumentData(string keyString)
        {
            try
            {
                if (this._ds == null)
                {
                    this._ds = new DocumentDataSource(keyString);
                }
                else if (this._ds.KeyString.ToUpper() != keyString.ToUpper())
                {
                    this._ds = new DocumentDataSource(keyString);
                }
            }
            catch { this._ds = null; }

            // No source, or a source with neither a main node nor index entries, counts as no document data.
            if (this._ds == null || (this._ds.MainNode == null && this._ds.IndexMap.Count == 0))
            {
                return null;
            }
            return this._ds;
        }

        private string evalToday(string hensuuStyle)
        {
            string result = string.Empty;

            // A blank variable style falls back to the default "日付" style.
            string dateStyle = StringUtility.IsBlank(hensuuStyle) ? StyleFactory.Instance.GetDefaultStyle("日付") : hensuuStyle;
            System.DateTime today = System.DateTime.Today;
            string tResult = string.Empty;
            if (StyleUtility.ApplySystemStyle("日付", today.ToString(), dateStyle, ref tResult))
            {
                result = tResult;
            }
            // When the style cannot be applied, the result is an empty string rather than the
            // unstyled date.
            return result;
        }


        public int GetValue(string keyString, string hensuu, ref string value)
        {
            string result = string.Empty;
            string hensuuBody = string.Empty;
            string hensuuStyle = string.Empty;
            // The output is cleared first, so callers see an empty value on every failure path.
            value = string.Empty;

            if(HensuuUtility.Analyze(hensuu, ref hensuuBody, ref hensuuStyle) == false) return -1;

            IDocumentDataSource ds = this.getDocumentData(keyString);
            // A document source is required even for "＃今日", which is evaluated only after this
            // check.
            if (ds == null) return -1;

            if (hensuuBody == "＃今日")
            {
                result = this.evalToday(hensuuStyle);
            }
            else if (ds.GetValue(hensuuBody, hensuuStyle, out result) == false) return -1;

            value = result;
            return 0;
        }

        public int EditValue(string keyString, string hensuu, ref string value)
        {
            // 返却用変数
            string result = value;
            // Result starts from the caller's value, so a dialog opened by toolExecute receives it
            // as its initial content.
            string hensuuBody = string.Empty;
            string hensuuStyle = string.Empty;

            // 変数分解
            if (HensuuUtility.Analyze(hensuu, ref hensuuBody, ref hensuuStyle) == false) return -1;
            if (string.IsNullOrEmpty(hensuuBody)) return -1;

            // 本文要素ありなしチェック
            IDocumentDataSource ds;
            // The check on the first character is reached only with a non-empty body, guaranteed
            // by the preceding test.
            if (hensuuBody.Substring(0, 1) == "＃")
            {
                //本文要素がない
                hensuuBody = hensuuBody.Substring(1, hensuuBody.Length - 1);

                // 本文要素がない場合の処理
                switch(hensuuBody)
                {
                    case "今日":
                        // 今日
                        result = this.evalToday(hensuuStyle);
                        break;
                    default:
                        // Other names open the matching input dialog, with the stripped name
                        // passed to toolExecute.
                        if (this.toolExecute(hensuuBody, hensuuStyle, ref result) == false) return -1;
                        break;
                }
            }
            else
            {
                // 本文要素がある
                ds = this.getDocumentData(keyString);
                // Without document data, the body is treated as a tool name and a dialog is opened
                // instead.
                if (ds != null)
                {
                    // 変数文書経由の場合
                    if (ds.EditValue(hensuuBody, hensuuStyle, out result) == false) return -1;
                }
                else
                {
                    // 変数文書経由でない場合
                    if (this.toolExecute(hensuuBody, hensuuStyle, ref result) == false) return -1;
                }
            }

            // 結果を呼出し先に返して終了
            value = result;
            return 0;
        }

        public int SelectValue(string keyString, ref string value)
        {
            string result = string.Empty;
            value = string.Empty;

            // The output is cleared first, so a failed selection returns an empty value along with
            // -1.
            IDocumentDataSource ds = this.getDocumentData(keyString);
            if (ds != null)
            {
                // 変数文書経由の場合
                if (ds.SelectValue(out result) == false) return -1;
            }
            else
            {
                // 変数文書経由でない場合（テキストで代替えします）
                if (this.EditValue(keyString, "【＃テキスト】", ref result) != 0) return -1;
            }

            value = result;
            return 0;
        }

        public JalsaLia.UI.InputSupport.ITextBoxContext GetTextBoxSetting()
        {
            // The dialog is modal; the settings view model is returned only when ShowDialog yields
            // true, and null on false or null.
            ITextBoxContext tsc = new TextBoxSettingVM();
            TextBoxSettingView dlg = new TextBoxSettingView();
            dlg.DataContext = tsc;
            bool? result = dlg.ShowDialog();
            if (result ?? false) return tsc;
            return null;
        }

        private bool toolExecute(string hensuuBody, string hensuuStyle, ref string result)
        {
            // Text is the default, so "フォント" and any unrecognised name open the text dialog.
            InputSupportType tp = InputSupportType.Text;
            switch (hensuuBody)
            {
                case "フォント":
                    break;
                case "文例":
                    tp = InputSupportType.Paragraph;
                    break;
                case "テキストボックス":
                    tp = InputSupportType.TextBox;
                    break;
                case "テキスト":
                    tp = InputSupportType.Text;
                    break;
                case "日付":
                    tp = InputSupportType.Date;
                    break;
                case "時刻":
                    tp = InputSupportType.Time;
                    break;
                case "変数電卓":
                    tp = InputSupportType.VariableCalculator;
                    break;
                case "電卓":
                case "数値":
                    tp = InputSupportType.Calculator;
                    break;
                case "金額":
                    tp = InputSupportType.Money;
                    break;
            }

            // The body name is passed as the dialog's first argument, and the incoming result as
            // its initial value; a cancel leaves the ref result unchanged.
            IAPIStringResult res = InputSupportManager.PopupDialog(tp, hensuuBody, hensuuStyle, result);
            if (res.Succeeded == false) return false;
            result = res.Result;
            return true;
        }
    }
}
