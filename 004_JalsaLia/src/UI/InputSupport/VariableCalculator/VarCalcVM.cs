/*
 * These view models drive a variable calculator. FormulaSelectorVM lists the available formulas.
 * After a selection, VarCalcVM loads a FormulaContext and wraps each of its variables in a
 * FormulaValueVM. Editing any variable value re-runs every formula of the context over all current
 * values, writes the results back into the variable view models, and picks out the result
 * variable. The result is then formatted first with the formula's number format and then with the
 * user's money style. A freeze flag stops the write-back from triggering the recalculation again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using JalsaLia.UI.Core.Util;
using JalsaLia.Model.Formula;
using TalbeRel;
using JalsaLia.SolronorBase;
using JalsaLia.Model.Style;

namespace JalsaLia.UI.InputSupport.VariableCalculator
{
    /// <summary>
    /// 数式選択ダイアログのインターフェイスを提供する ViewModel です。 
    /// </summary>
    public class FormulaSelectorVM : VMBase
    {
        /// <summary>
        /// 数式リストです。
        /// </summary>
        private IKVBag _formulaList;

        /// <summary>
        /// 選択中の数式です。
        /// </summary>
        private KeyValuePair<string, string>? _selectedItem = null;

        /// <summary>
        /// <see cref="VariableCalculator.FormulaSelectorVM"/>クラスのインスタンスを初期化します。
        /// </summary>
        public FormulaSelectorVM()
        {
            // The formula list is read once when the selector is created and is not refreshed
            // afterwards.
            this._formulaList = FormulaFactory.Instance.EnumFormula();
        }

        /// <summary>
        /// 取得または設定される選択中の数式です。 
        /// </summary>
        public IKVBag List
        {
            get
            {
                return this._formulaList;
            }
        }

        /// <summary>
        /// 取得または設定される選択中の数式を取得します。 
        /// </summary>
        public KeyValuePair<string, string>? SelectedItem
        {
            get
            {
                return this._selectedItem;
            }

            set
            {
                this._selectedItem = value;
                this.OnPropertyChanged("SelectedItem");
            }
        }
    }


    /// <summary>
    /// 変数電卓のインターフェイスを提供する ViewModel です。 
    /// </summary>
    public class VarCalcVM : VMBase
    {
        /// <summary>
        /// 数式のコンテキスト情報です。
        /// </summary>
        private FormulaContext _ctx;

        /// <summary>
        /// 数式の適用を凍結するフラグです。
        /// </summary>
        private bool _freezed;

        /// <summary>
        /// 数式の適用を凍結します。
        /// </summary>
        public void Freeze()
        {
            // While frozen, value changes in the variable view models do not trigger applyFormula;
            // applyFormula uses this around its own write-back.
            this._freezed = true;
        }

        /// <summary>
        /// 数式の適用を凍結を解除します。
        /// </summary>
        public void Defrost()
        {
            this._freezed = false;
        }

        /// <summary>
        /// 変数のリストです。
        /// </summary>
        private List<FormulaValueVM> _fmValueList = new List<FormulaValueVM>();

        /// <summary>
        /// コマンドのための<see cref="RelayCommandSet"/>です。
        /// </summary>
        private RelayCommandSet _cmdSet = new RelayCommandSet();

        /// <summary>
        /// 金額の出力書式を表すフィールドです。
        /// </summary>
        private string _style = " ";

        /// <summary>
        /// 計算結果です。
        /// </summary>
        private string _resultValue = string.Empty;

        /// <summary>
        /// 出力書式を適用した計算結果です。
        /// </summary>
        private string _result = string.Empty;

        /// <summary>
        /// <see cref="VariableCalculator.VarCalcVM"/>クラスのインスタンスを初期化します。
        /// </summary>
        public VarCalcVM()
        {
            this._style = StyleFactory.Instance.GetDefaultStyle("金額");
        }

        /// <summary>
        /// ViewModelを初期化します。
        /// </summary>
        private void onSetupVM()
        {
            // A new list replaces the old one for each loaded formula, and earlier results are
            // cleared, so Result is empty until a value is edited.
            this._fmValueList = new List<FormulaValueVM>();
            foreach (IFormulaValue val in this._ctx.ValueList)
            {
                FormulaValueVM itemVM = new FormulaValueVM(val);
                // This subscription is how editing any variable reaches applyFormula.
                itemVM.PropertyChanged += this.itemVM_PropertyChanged;
                this._fmValueList.Add(itemVM);
            }

            this._resultValue = string.Empty;
            this._result = string.Empty;

            this.OnPropertyChanged("ValueList");
            this.OnPropertyChanged("Result");
        }

        /// <summary>
        /// 変数のＶＭのプロパティが変更された際のイベントハンドラです。
        /// </summary>
        /// <param name="sender">イベントソースです。</param>
        /// <param name="e">イベントデータです。</param>
        private void itemVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are compared case-insensitively, and only the Value property triggers
            // a recalculation.
            switch (e.PropertyName.ToLower())
            {
                case "value":
                    if (this._freezed == false) this.applyFormula();
                    break;
            }
        }

        /// <summary>
        /// 数式を適用します。
        /// </summary>
        private void applyFormula()
        {
            // Variables are keyed by name; Dictionary.Add throws if two variables share a name.
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (FormulaValueVM itemVM in this._fmValueList)
            {
                // Every input is normalised through a decimal conversion before evaluation, so the
                // evaluator never sees the thousands-separated display text.
                values.Add(itemVM.Name, CastUtility.ToDecimal(itemVM.Value).ToString());
            }

            // Formulas run in FormulaList order over the shared dictionary, so a later formula
            // sees the outputs of earlier ones. A formula that fails to evaluate leaves its
            // target's previous value and reports no error.
            foreach (KeyValuePair<string, string> item in this._ctx.FormulaList)
            {
                string errMsg = string.Empty;
                decimal res = 0;
                if (ExprEvaluator.evalExpression(item.Value, values, out res, out errMsg)) values[item.Key] = res.ToString("G");
            }

            // Writing values back raises Value changes on each variable, and without the freeze
            // each write would start another applyFormula.
            this.Freeze();
            foreach (KeyValuePair<string, string> item in values)
            {
                // The "r" setting names the variable whose value becomes the calculator result.
                if (item.Key == this._ctx.BaseSetting["r"])
                {
                    this._resultValue = item.Value;
                }

                // Only the first variable with a matching name receives the value; computed names
                // with no variable are used only for the result lookup.
                foreach (FormulaValueVM itemVM in this._fmValueList)
                {
                    if (itemVM.Name == item.Key)
                    {
                        itemVM.Value = item.Value;
                        break;
                    }
                }
            }

            // The freeze is lifted before styling, so later user edits recalculate again.
            this.Defrost();
            this.applyStyle();
        }

        private void applyStyle()
        {
            // Result starts as the raw value and is replaced only if the user style succeeds.
            this._result = this._resultValue;
            string resultValue = this._resultValue;

            // Formualデータのスタイル適用
            try
            {
                string format = string.Empty;
                // Before any formula is loaded, no format is read and the default is used.
                if (this._ctx != null) format = this._ctx.BaseSetting["format"];
                // With the default format, a value such as 1234567.8 becomes "1,234,568". A
                // conversion or format error is swallowed, and the raw text is passed on.
                if (StringUtility.IsBlank(format)) format = "#,##0";
                decimal dec = CastUtility.ToDecimal(this._result);
                // The user style below is applied to the formatted text; the raw result is kept,
                // so a later restyling formats it afresh.
                resultValue = dec.ToString(format);
            }
            catch { }

            // ユーザのスタイル適用
            try
            {
                string result = string.Empty;
                // If the style call fails or reports failure, Result shows the raw value without
                // the number format.
                if (StyleUtility.ApplySystemStyle("金額", resultValue, this._style, ref result))
                {
                    this._result = result;
                }
            }
            catch { }

            // The notification is raised even when both styling steps fail, so the view always
            // shows the latest raw or styled value.
            this.OnPropertyChanged("Result");
        }

        /// <summary>
        /// 取得または設定される数式を選択するコマンドを取得します。 
        /// </summary>
        public ICommand SelectFormulaCommand
        {
            get
            {
                return this._cmdSet.GetCommand("SelectFormula", this.onSelectFormula);
            }
        }

        /// <summary>
        /// 取得または設定される数式を選択するコマンドを取得します。 
        /// </summary>
        /// <param name="par">パラメータです。</param>
        private void onSelectFormula(object par)
        {
            this.SelectFormula();
        }

        /// <summary>
        /// 数式を選択するダイアログを開き、数式を読み込みます。
        /// </summary>
        /// <returns>成功した場合 true</returns>
        public bool SelectFormula()
        {
            // The selector's result text is the key that LoadFormula resolves into a context.
            IAPIStringResult result = InputSupportManager.PopupDialog(InputSupportType.FormulaSelector, null, null, null);
            if (result.Succeeded == false) return false;

            FormulaContext ctx = FormulaFactory.Instance.LoadFormula(result.Result);
            // A cancelled dialog or a failed load keeps the previously loaded formula and its
            // values.
            if (ctx == null) return false;

            this._ctx = ctx;
            // The context must be assigned before setup, because onSetupVM reads its ValueList.
            this.onSetupVM();
            this.OnPropertyChanged("Title");
            return true;
        }

        /// <summary>
        /// 取得または設定される金額の出力書式を設定するコマンドを取得します。 
        /// </summary>
        public ICommand SelectStyleCommand
        {
            get
            {
                return this._cmdSet.GetCommand("SelectStyle", this.onSelectStyle);
            }
        }

        /// <summary>
        /// 取得または設定される金額の出力書式を設定するコマンドを取得します。
        /// </summary>
        /// <param name="par">パラメータです。</param>
        private void onSelectStyle(object par)
        {
            // The current style is offered as the initial choice, and a cancel leaves it
            // unchanged.
            IAPIStringResult result = InputSupportManager.PopupDialog(InputSupportType.StyleSelector, "金額", this._style, null);
            if (result.Succeeded == false) return;
            this._style = result.Result;
            this.OnPropertyChanged("Style");

            this.applyStyle();
        }

        /// <summary>
        /// 取得または設定される計算式のタイトルを取得します。 
        /// </summary>
        public string Title
        {
            get
            {
                if (this._ctx == null) return string.Empty;

                // Before a formula is loaded there is no context, so the title is empty.
                return this._ctx.BaseSetting["title"];
            }
        }

        /// <summary>
        /// 取得または設定される変数のリストを取得します。 
        /// </summary>
        public IList<FormulaValueVM> ValueList
        {
            get
            {
                return this._fmValueList;
            }
        }

        /// <summary>
        /// 取得または設定される金額の出力書式を取得します。 
        /// </summary>
        public string Style
        {
            get
            {
                // A blank style is shown as a full-width space, so the display never collapses to
                // nothing.
                return StringUtility.IsBlank(this._style) ? "　" : this._style;
            }

            set
            {
                this._style = value;
                this.OnPropertyChanged("Style");

                // Restyling reuses the stored raw result and does not re-run the formulas.
                this.applyStyle();
            }
        }

        /// <summary>
        /// 取得または設定される出力書式を適用した計算結果を取得します。 
        /// </summary>
        public string Result
        {
            get
            {
                return this._result;
            }
        }
    }

    /// <summary>
    /// 変数のインターフェイスを提供する ViewModel です。 
    /// </summary>
    public class FormulaValueVM : VMBase, IFormulaValue
    {
        private IFormulaValue _fmValue;

        private string _value = "0";

        public FormulaValueVM(IFormulaValue val)
        {
            this._fmValue = val;
            // The initial "0" is overwritten with null here, so each variable starts without
            // stored text.
            this._value = null;
        }

        private RelayCommandSet _cmdSet = new RelayCommandSet();

        public string Name
        {
            get
            {
                // Name and Unit read through to the wrapped value; Mode writes through to it.
                return this._fmValue.Name;
            }
        }

        public string Mode
        {
            get
            {
                return this._fmValue.Mode;
            }

            set
            {
                this._fmValue.Mode = value;
                this.OnPropertyChanged("Mode");
            }
        }

        public string Unit
        {
            get
            {
                return this._fmValue.Unit;
            }
        }

        public string Value
        {
            get
            {
                // The getter converts the stored text through CastUtility.ToDecimal and prints it
                // with "G", so callers receive the plain number rather than the separated display
                // form.
                return CastUtility.ToDecimal(this._value).ToString("G");
            }

            set
            {
                this._value = value;
                try
                {
                    decimal val = CastUtility.ToDecimal(value);
                    // Whole numbers are stored with thousands separators, for example 1234 as
                    // "1,234". Fractional values such as 12.5, and text that fails to convert, are
                    // kept as entered.
                    if ((val % 1) == 0) this._value = val.ToString("#,##0");
                }
                catch { }

                // The notification fires on every assignment, and VarCalcVM listens for it to
                // recalculate unless frozen.
                this.OnPropertyChanged("Value");
            }
        }

        public Visibility EditVisibility
        {
            get
            {
                // The two visibilities are always opposite; Hidden keeps the hidden control's
                // layout space.
                return this._fmValue.Mode == "編集" ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility LabelVisibility
        {
            get
            {
                return this._fmValue.Mode != "編集" ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public ICommand InputValueCommand
        {
            get
            {
                return this._cmdSet.GetCommand("InputValue", this.onInputValue);
            }
        }

        private void onInputValue(object par)
        {
            // The calculator dialog is opened with the "半角" style argument and no initial value.
            IAPIStringResult input = InputSupportManager.PopupDialog(InputSupportType.Calculator, "", "半角", null);
            if (input.Succeeded == false) return;
            // Assigning Value raises its change, which starts a recalculation in the owning
            // VarCalcVM.
            this.Value = input.Result;
        }
    }
}
