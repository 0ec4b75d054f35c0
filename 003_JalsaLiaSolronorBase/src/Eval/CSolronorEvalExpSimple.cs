using System.Globalization;

namespace JalsaLia.SolronorBase.Eval
{
    /// <summary>
    /// 変数なしのシンプルを式の評価
    /// </summary>
    internal class CSolronorEvalExpSimple : CSolronorEvalExpBase
    {
        /// <summary>
        /// 定数式の評価（基底クラスの仮想関数のオーバーライド）
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        protected override decimal _ov_evalConstant(char ch)
        {
            //0-9以外は文法エラー
            if (!char.IsDigit(ch))
                throw new CSolronorExceptionWithMsg("文法エラー：定数式がありません");

            //数値定数の評価
            // The digit already read is passed on as the first char of the number.
            return evalNumericConstant(ch);
        }
        /// <summary>
        /// 数値の評価
        /// </summary>
        /// <returns></returns>
        protected decimal evalNumericConstant(char ch)
        {
            decimal dValue;
            var strNumeric = SolronorReaderAPI.getNumericConstantString<CSolronorEvalExpSimple>(this, ch);
            // The reader only gives digits and "." as the decimal point, so the invariant culture is
            // used whatever the machine's settings; an exponent still fails to parse.
            if (!decimal.TryParse(strNumeric, NumberStyles.Number, CultureInfo.InvariantCulture, out dValue))
            {
                var strMseErr = "文法エラー：";
                strMseErr += strNumeric;
                strMseErr += "を数値に変換できませんでした";
                throw new CSolronorExceptionWithMsg(strMseErr);
            }
            return dValue;
        }
    }//class CSolronorEvalExpSimple
}//namespace JalsaLia.SolronorBase.Eval
