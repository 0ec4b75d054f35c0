/*
 * Backs a calculator input dialog in which key commands edit a text entry buffer, a pending
 * operator combines the stored value with that entry, and a memory register accumulates entries.
 * Edits to the entry go through the Buffer setter, which reformats it with group separators,
 * except typing a point or digits after it, which appends raw text so the point and trailing zeros
 * survive. Operator keys, equals, rounding and the variable dialog all send their results back
 * through Buffer. The _startNewEntry flag decides whether the next key replaces the shown number
 * or extends it. Domain picks the default style and whether the extender button shows, and
 * ValueString formats the entry for display by domain and style.
 */
using System.Windows.Input;
using System.Windows.Controls;
using JalsaLia.UI.Core.Util;
using TalbeRel;
using JalsaLia.Model.Style;
using System;

namespace JalsaLia.UI.InputSupport.Calculator
{
    public class CalculatorVM : VMBase
    {

        /// <summary>
        /// Set after an operator or a calculation. The next digit, point or sign key then clears
        /// the entry before editing, so the shown operand or result is replaced rather than
        /// extended. It starts false, so the first keys extend the empty buffer.
        /// </summary>
        private bool _startNewEntry;

        /// <summary>
        /// The chosen rounding unit item. getFigure maps its Content text to a divisor, and while
        /// it is null the round commands are disabled.
        /// </summary>
        private ListBoxItem _selectedFigure;

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }

        /// <summary>
        /// ドメイン
        /// </summary>
        public string Domain
        {
            get { return _domain; }
            // Changing the domain resets the style to that domain's default and raises change
            // notices for every property derived from domain or style.
            set { _domain = value;
                  _style = StyleFactory.Instance.GetDefaultStyle(value);
                  OnPropertyChanged("Domain");
                  OnPropertyChanged("Style");
                  OnPropertyChanged("ExtenderVisibility");
                  OnPropertyChanged("ValueString");
            }
        }

        /// <summary>
        /// スタイル
        /// </summary>
        public string Style
        {
            get { return _style; }
            set { _style = value; OnPropertyChanged("Style"); OnPropertyChanged("ValueString"); }
        }

        /// <summary>
        /// 値
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); OnPropertyChanged("ValueString"); }
        }
        /// <summary>
        /// 値
        /// </summary>
        public string ValueString
        {
            get {
                string result = string.Empty;
                string domain = _domain;
                // Domains other than 数値 and 金額 are formatted as 数値; _domain itself is left
                // as it was.
                switch (domain)
                {
                case "数値":
                case "金額":
                    break;
                default:
                    domain = "数値";
                    break;
                }
                // ApplySystemStyle writes the entry buffer, formatted for the domain and style,
                // into result. When it reports failure, the unformatted Value is shown instead.
                if(StyleUtility.ApplySystemStyle(domain, _buffer, _style, ref result) == false){
                    result = _value;
                }
                return result;
            }
        }

        /// <summary>
        /// バッファ
        /// </summary>
        public string Buffer
        {
            get { return _buffer; }
            set {
                // The text is parsed and re-rendered with group separators. A whole number keeps
                // no decimals, so 1234567 becomes 1,234,567; any other value keeps up to twelve
                // fraction digits, so 1 ÷ 3 shows as 0.333333333333.
                decimal result = CastUtility.ToDecimal(value);
                if(Math.Floor(result) == result){
                    _buffer = result.ToString("#,##0");
                }else{
                    _buffer = result.ToString("#,##0.############");
                }
                OnPropertyChanged("Buffer");
            }
        }

        /// <summary>
        /// オペレータ
        /// </summary>
        public string Operator
        {
            get { return _operator; }
            set { _operator = value;
                  OnPropertyChanged("Operator");
            }
        }

        /// <summary>
        /// メモリ
        /// </summary>
        public string Memory
        {
            get { return _memory; }
            set { _memory = value;
                  OnPropertyChanged("Memory");
                  OnPropertyChanged("MemoryMark");
            }
        }
        /// <summary>
        /// メモリマーク
        /// </summary>
        public string MemoryMark
        {
            get {
                // Shows M whenever the memory register reads as nonzero.
                return CastUtility.ToDecimal(_memory) == 0 ? "" : "M";
            }
        }
        
        /// <summary>
        /// 拡張機能ボタンのVisibility
        /// </summary>
        public System.Windows.Visibility ExtenderVisibility
        {
            get {
                // Only the 金額 domain shows the extender button; 数値, 番号 and any other domain leave
                // it collapsed.
                System.Windows.Visibility result = System.Windows.Visibility.Collapsed;
                switch(_domain)
                {
                    case "数値":
                        result = System.Windows.Visibility.Collapsed;
                        break;
                    case "番号":
                        result = System.Windows.Visibility.Collapsed;
                        break;
                    case "金額":
                        result = System.Windows.Visibility.Visible;
                        break;
                }
                return result;
            }
        }

        #region ICommand

        /// <summary>
        /// コマンドセット
        /// </summary>
        private RelayCommandSet _cmdSet = new RelayCommandSet();

        /// <summary>
        /// 数値キー入力イベントハンドラ
        /// </summary>
        public ICommand KeyInputCommand
        {
            // The key name arrives as the command parameter, so this one command serves every key
            // button.
            get { return _cmdSet.GetCommand("KeyInput", onKeyInput); }
        }

        /// <summary>
        /// 数値キー入力イベントハンドラ
        /// </summary>
        /// <param name="par">キー名</param>
        private void onKeyInput(object par)
        {
            if (par == null) return;
            var num = 0M;
            var text = par.ToString();
            switch (text)
            {
                // MC, MR, M+ and M- work on the memory register. M+ and M- fold the entry into
                // memory (memory 10 and entry 4 give 14 or 6) and then clear the entry.
                case "MC":
                    Memory = "0";
                    break;
                case "MR":
                    Buffer = Memory;
                    break;
                case "M-":
                    num = CastUtility.ToDecimal(_memory) - CastUtility.ToDecimal(_buffer);
                    Memory = num.ToString();
                    Buffer = "";
                    break;
                case "M+":
                    num = CastUtility.ToDecimal(_memory) + CastUtility.ToDecimal(_buffer);
                    Memory = num.ToString();
                    Buffer = "";
                    break;
                // CE clears only the entry, while C also drops the stored value and the pending
                // operator.
                case "CE":
                    Buffer = "";
                    break;
                case "C":
                    Value = "0";
                    Operator = "";
                    Buffer = "0";
                    break;
                case "←":
                    // Backspace removes the last integer digit by dividing by ten and truncating,
                    // so 1234 becomes 123.4 and then 123.
                    num = CastUtility.ToDecimal(_buffer) / 10;
                    Buffer = Math.Truncate(num).ToString();
                    break;
                case "－":
                case "＋":
                case "÷":
                case "×":
                    // With no pending operator, the entry becomes the left operand. Otherwise, if
                    // a fresh operand was typed since the last operator, the pending operation
                    // runs first, so 2 + 3 × yields 5 before multiplying. Pressing two operators
                    // in a row just swaps the operator.
                    if (_operator == "")
                    {
                        Value = _buffer;
                        Operator = text;
                        _startNewEntry = true;
                    }
                    else
                    {
                        if (!_startNewEntry)
                        {
                            onExecCalculate(null);
                            _startNewEntry = true;
                        }
                        Operator = text;
                    }
                    break;
                case "％":
                    // Percent turns the entry into that percentage of the stored value: value 200
                    // and entry 15 give 30, which the pending operator then uses.
                    num = CastUtility.ToDecimal(_value) * CastUtility.ToDecimal(_buffer) / 100;
                    Buffer = num.ToString();
                    break;
                case "=":
                    onExecCalculate(null);
                    break;
                case ".":
                    if (_startNewEntry)
                    {
                        Buffer = string.Empty;
                        _startNewEntry = false;
                    }
                    num = CastUtility.ToDecimal(_buffer + text);
                    // Only one point is allowed. It is appended as raw text because assigning it
                    // through the Buffer setter would re-render the number and drop the point.
                    if (_buffer.Contains(".") == false)
                    {
                        _buffer += ".";
                        OnPropertyChanged("Buffer");
                    }
                    break;
                case "+/-":
                    if (_startNewEntry)
                    {
                        Buffer = string.Empty;
                        _startNewEntry = false;
                    }
                    num = CastUtility.ToDecimal(_buffer + text);
                    // When the entry reads as zero, the stored value is negated into the entry
                    // instead; otherwise the entry's own sign is flipped.
                    if (CastUtility.ToDecimal(_buffer) == 0)
                    {
                        Buffer = (-CastUtility.ToDecimal(_value)).ToString();
                    }
                    else
                    {
                        Buffer = (-CastUtility.ToDecimal(_buffer)).ToString();
                    }
                    break;
                default:
                    if (_startNewEntry)
                    {
                        Buffer = string.Empty;
                        _startNewEntry = false;
                    }
                    num = CastUtility.ToDecimal(_buffer + text);
                    // After the point digits are appended as typed, since the Buffer setter's
                    // format would drop a trailing zero (1.0 would become 1).
                    if (_buffer.Contains(".")) { _buffer += text; OnPropertyChanged("Buffer"); }
                    else Buffer = num.ToString();
                    break;
            }
        }

        #endregion

        #region 丸め用のプロパティ・コマンド

        /// <summary>
        /// 選択中の桁数
        /// </summary>
        public ListBoxItem SelectedFigure
        {
            get { return _selectedFigure; }
            set { _selectedFigure = value;
                  OnPropertyChanged("SelectedFigure");
            }
        }

        /// <summary>
        /// 桁数の取得
        /// </summary>
        /// <returns></returns>
        private int getFigure()
        {
            // No selection, or text outside the listed places, yields 1, which rounds to whole
            // numbers. Each listed place maps to the power of ten one step above it, so 1位 gives
            // 10 and 10位 gives 100.
            if (_selectedFigure == null) return 1;

			int result = 1;

            switch(_selectedFigure.Content.ToString()){
            case "少数点以下":
                    result = 1;
            break;
                case "1位":
                    result = 10;
                break;
                case "10位":
                    result = 100;
                break;
                case "100位":
                    result = 1000;
                break;
                case "1000位":
                    result = 10000;
                break;
                case "10000位":
                    result = 100000;
                break;
            }
            return result;
        }

        /// <summary>
        /// 丸めボタンの活性化状態を問い合わせます。
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        private bool canApplyRound(object par)
        {
            // Rounding needs a chosen unit, so both round commands stay disabled until a figure
            // item is selected.
            return !(_selectedFigure == null);
        }

        #region 切り上げ

        /// <summary>
        /// 切り上げを実行するICommandを返す
        /// </summary>
        public ICommand RoundUpCommand
        {
            get { return _cmdSet.GetCommand("RoundUp", onRoundUp, canApplyRound); }
        }

        /// <summary>
        /// 切り上げを実行します。
        /// </summary>
        /// <param name="par"></param>
        private void onRoundUp(object par)
        {
            decimal buf = CastUtility.ToDecimal(_buffer);
            decimal fig = getFigure();
            // Dividing by the unit, taking the ceiling and multiplying back rounds up to a
            // multiple of the unit. With 10位 (100), 1234 gives 12.34, then 13, then 1300. The
            // ceiling moves negatives toward zero, so -1234 gives -1200.
            buf = Math.Ceiling(buf / fig) * fig;
            Buffer = buf.ToString();
        }

        #endregion

        #region 切捨て

        /// <summary>
        /// 切捨てを実行するICommandを返す
        /// </summary>
        public ICommand RoundDownCommand
        {
            get { return _cmdSet.GetCommand("RoundDown", onRoundDown, canApplyRound); }
        }

        /// <summary>
        /// 切り捨てを実行
        /// </summary>
        /// <param name="par"></param>
        private void onRoundDown(object par)
        {
            decimal buf = CastUtility.ToDecimal(_buffer);
            decimal fig = getFigure();
            // Uses the same scaling as round-up but with the floor, so with 10位 1234 gives 1200
            // and -1234 gives -1300.
            buf = Math.Floor(buf / fig) * fig;
            Buffer = buf.ToString();
        }
        #endregion

        #endregion

        #region 変数計算ダイアログの呼び出し

        /// <summary>
        /// 変数計算ダイアログを表示するコマンドを返します。
        /// </summary>
        public ICommand PopupVarCalcCommand
        {
            get { return _cmdSet.GetCommand("PopupVarCalc", onPopupVarCalc); }
        }

        /// <summary>
        /// 変数計算ダイアログを表示します。
        /// </summary>
        /// <param name="par"></param>
        private void onPopupVarCalc(object par)
        {
            // Opens the variable calculator dialog under this calculator's title. Only a
            // successful result replaces the entry, and it passes through the Buffer setter's
            // formatting.
            IAPIStringResult result = InputSupportManager.PopupDialog(InputSupportType.VariableCalculator, _title, @"半角数値", null);
            if (result.Succeeded)
            {
                Buffer = result.Result;
            }
        }

        #endregion

        #region 計算処理

        /// <summary>
        /// 計算を行います
        /// </summary>
        /// <param name="par"></param>
        private void onExecCalculate(object par)
        {
            decimal num = 0;
            // Each operation writes its result to both the entry and the stored value and clears
            // the operator, so a following operator key takes the result as its left operand. With
            // no operator, nothing is computed.
            switch (_operator)
            {
                case "＋":
                    num = CastUtility.ToDecimal(_value) + CastUtility.ToDecimal(_buffer);
                    Buffer = num.ToString();
                    Value = num.ToString();
                    Operator = "";
                    break;
                case "－":
                    num = CastUtility.ToDecimal(_value) - CastUtility.ToDecimal(_buffer);
                    Buffer = num.ToString();
                    Value = num.ToString();
                    Operator = "";
                    break;
                case "×":
                    num = CastUtility.ToDecimal(_value) * CastUtility.ToDecimal(_buffer);
                    Buffer = num.ToString();
                    Value = num.ToString();
                    Operator = "";
                    break;
                case "÷":
                    // An entry that reads as zero is not divided by: the division stays pending.
                    if (CastUtility.ToDecimal(_buffer) == 0) break;
                    num = CastUtility.ToDecimal(_value) / CastUtility.ToDecimal(_buffer);
                    Buffer = num.ToString();
                    Value = num.ToString();
                    Operator = "";
                    break;
            }
            // Set even when nothing was computed, so the next digit starts a new entry instead of
            // extending the shown result.
            _startNewEntry = true;
        }

        #endregion


        private string _title = string.Empty;
        /// <summary>
        /// The domain starts as 数値 with the 半角 style, without running the Domain setter's
        /// default-style lookup.
        /// </summary>
        private string _domain = @"数値";
        private string _style = "半角"; 
        private string _value = string.Empty;
        private string _buffer = string.Empty;
        /// <summary>
        /// Value, entry, operator and memory start empty. onKeyInput compares the operator with the
        /// empty string, so empty means no pending operation.
        /// </summary>
        private string _operator = string.Empty;
        private string _memory = string.Empty;

    }
}
