/*
 * Extends the numeric evaluator with variables written as 【name】, looked up in a string-to-string
 * table, and with named functions such as MAX, if and strcmp. The three-argument evalExpression
 * stores the table in m_nvVar, runs the base evaluation and then drops the table, so lookups
 * happen only during that call. The _ov_evalConstant override decides from the operand's first
 * character whether it is a variable, a function call or a number. Functions parse their own
 * arguments through expr and read the ',' and ')' separators themselves with skipWhitespace.
 * m_bEvalHensuu is shared by all nested calls: when it is false, variables are parsed but not
 * looked up, which lets if step over a branch without failing on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JalsaLia.SolronorBase.Eval
{
    internal class CSolronorEvalExpWithVariables : CSolronorEvalExpSimple
    {
        //変数テーブル
        protected Dictionary<string, string> m_nvVar = null;
        /// <summary>
        /// 式の評価（呼び出し元）
        /// </summary>
        /// <param name="retVal"></param>
        /// <param name="strErrMsg"></param>
        /// <returns></returns>
        public bool evalExpression(out decimal retVal, out string strErrMsg, Dictionary<string, string> nvVar)
        {
            retVal = 0;
            strErrMsg = string.Empty;

            bool bRet = false;
            // The mode is reset to evaluating at the start of every call.
            m_bEvalHensuu = true;
            // A null table leaves m_nvVar as it was, null on a fresh instance, so any 【name】 then
            // raises the table-not-set error.
            if (null != nvVar)
                m_nvVar = nvVar;
            try
            {
                bRet = evalExpression(out retVal, out strErrMsg);
            }
            catch { }
            // The table reference is cleared after evaluation, so a later call without a table
            // cannot see it.
            if (null != m_nvVar)
                m_nvVar = null;
            return bRet;
        }
        /// <summary>
        /// 定数式の評価（基底クラスの仮想関数のオーバーライド）
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        protected override decimal _ov_evalConstant(char ch)
        {
            //変数式か？
            if (ch == '【')
            {
                //変数式の項目文字列を取得
                string szTokenWork = string.Empty;
                // The opening 【 is already consumed, so 0 tells getTokenStr not to seed the name;
                // everything up to 】, spaces included, becomes the table key as written.
                bool bFindHensuu = getTokenStr((char)0, ref szTokenWork, '】');
                if (bFindHensuu)
                {
                    //項目文字列を元に評価関数へ
                    return evalHensuuValue(szTokenWork);
                }
                else
                {
                    //文法エラー
                    StringBuilder strbldTemp = new StringBuilder("文法エラー：変数（");
                    strbldTemp.Append(szTokenWork);
                    strbldTemp.Append("）がおかしい");
                    // Input that ends before 】 lands here, with the text read so far shown in the
                    // message.
                    throw new CSolronorExceptionWithMsg(strbldTemp.ToString());
                }
            }// if (ch == '【')

            //関数か？
            if (char.IsLetter(ch))
            {
                string szTokenWork = string.Empty;
                // Reads from the first letter up to '(', which is consumed, so the arguments start
                // at the next character; Trim lets "MAX (" still name MAX.
                bool bFindHensuu = getTokenStr(ch, ref szTokenWork, '(');
                if (bFindHensuu)
                {
                    //項目文字列を元に評価関数へ
                    return evalFunc(szTokenWork.Trim());
                }
                else
                {
                    //文法エラー
                    StringBuilder strbldTemp = new StringBuilder("文法エラー：関数（");
                    strbldTemp.Append(szTokenWork);
                    strbldTemp.Append("）がおかしい");
                    throw new CSolronorExceptionWithMsg(strbldTemp.ToString());
                }
            }

            //数値定数か？
            return base._ov_evalConstant(ch);
        }

        /// アルファベット/数値/アンダースコア/xx】で終わることだけが確定している
        /// 変数項目/関数名を読み出すための関数
        /// 戻り値 : 文字列トークンを】/(で終了したかどうか
        private bool getTokenStr(char ch, ref string strHensuu, char delim)
        {
            // Collects characters until delim, which is consumed and not kept, and returns false
            // if input ends first; a nonzero ch replaces strHensuu and starts it, e.g. ch 'M' with
            // "AX(" left gives "MAX".
            bool bFoundEnd = false;
            if (ch != 0)
                strHensuu = ch.ToString();

            //終端文字ではないならガンガン文字列にくっつけて行く
            while (getChar(out ch))
            {
                if (ch == delim)
                {
                    bFoundEnd = true;
                    break;
                }
                else
                    strHensuu += ch;
            }
            return bFoundEnd;
        }

        /// <summary>
        /// 変数項目文字列から値を読み出す内部関数
        /// </summary>
        /// <param name="strHensuu"></param>
        /// <returns></returns>
        private decimal evalHensuuValue(string strHensuu)
        {
            //変数の値を評価しないモードならテキトーな値を返しておく
            if (!m_bEvalHensuu)
                return 1;

            string strVal;
            if (null != m_nvVar)
            {
                try
                {
                    if (!m_nvVar.ContainsKey(strHensuu))
                    {
                        StringBuilder strbldTemp = new StringBuilder("実行エラー：変数【");
                        strbldTemp.Append(strHensuu);
                        strbldTemp.Append("】が変数テーブルにない");
                        throw new CSolronorExceptionWithMsg(strbldTemp.ToString());
                    }
                    strVal = m_nvVar[strHensuu];
                }
                catch
                {
                    StringBuilder strbldTemp = new StringBuilder("実行エラー：変数【");
                    strbldTemp.Append(strHensuu);
                    strbldTemp.Append("】を評価するための変数テーブルアクセスに失敗");
                    throw new CSolronorExceptionWithMsg(strbldTemp.ToString());
                }
            }
            else
            {
                StringBuilder strbldTemp = new StringBuilder("実行エラー：変数【");
                strbldTemp.Append(strHensuu);
                strbldTemp.Append("】を評価するための変数テーブルが設定されていない");
                throw new CSolronorExceptionWithMsg(strbldTemp.ToString());
            }
            decimal dRet;
            // decimal.TryParse uses the current culture here; a value that does not parse, such as
            // an empty string, yields 0 rather than an error.
            if (!decimal.TryParse(strVal, out dRet))
                return 0;
            return dRet;
        }

        /// <summary>
        /// 変数項目文字列から値(文字列)を読み出す内部関数
        /// </summary>
        /// <param name="strHensuu"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private bool evalHensuuValueStr(string strHensuu, out string strValue)
        {
            // strValue starts empty, so in non-evaluating mode the caller gets an empty string
            // together with true.
            strValue = string.Empty;

            //変数の値を評価しないモードならテキトーな値を返しておく
            if (!m_bEvalHensuu)
                return true;

            bool bOk = false;
            if (null != m_nvVar)
            {
                try
                {
                    // A missing key, like a missing table, throws instead of returning false.
                    if (m_nvVar.ContainsKey(strHensuu))
                    {
                        strValue = m_nvVar[strHensuu];
                        bOk = true;
                    }
                    else
                    {
                        StringBuilder strbldTemp = new StringBuilder("実行エラー：変数【");
                        strbldTemp.Append(strHensuu);
                        strbldTemp.Append("】が変数テーブルにない");
                        throw new CSolronorExceptionWithMsg(strbldTemp.ToString());
                    }
                }
                catch
                {
                    StringBuilder strbldTemp = new StringBuilder("実行エラー：変数【");
                    strbldTemp.Append(strHensuu);
                    strbldTemp.Append("】を評価するための変数テーブルアクセスに失敗");
                    throw new CSolronorExceptionWithMsg(strbldTemp.ToString());
                }
            }
            else
            {
                StringBuilder strbldTemp = new StringBuilder("実行エラー：変数【");
                strbldTemp.Append(strHensuu);
                strbldTemp.Append("】を評価するための変数テーブルが設定されていない");
                throw new CSolronorExceptionWithMsg(strbldTemp.ToString());
            }

            return bOk;
        }

        /// <summary>
        /// 関数評価
        /// </summary>
        /// <param name="strFuncName"></param>
        /// <returns></returns>
        private decimal evalFunc(string strFuncName)
        {
            // Names are compared ignoring case, so "max", "Max" and "MAX" select the same handler;
            // each handler starts reading right after '(' and consumes the closing ')'.
            decimal dRetVal = 0;

            //使用できる関数のチェック
            if (strFuncName.Equals("MAX", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_maxmin(true);
            }
            else if (strFuncName.Equals("MIN", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_maxmin(false);
            }
            else if (strFuncName.Equals("EQ", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_compare(CompareFunc.CompareFunc_EQ);
            }
            else if (strFuncName.Equals("GT", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_compare(CompareFunc.CompareFunc_GT);
            }
            else if (strFuncName.Equals("GE", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_compare(CompareFunc.CompareFunc_GE);
            }
            else if (strFuncName.Equals("LT", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_compare(CompareFunc.CompareFunc_LT);
            }
            else if (strFuncName.Equals("LE", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_compare(CompareFunc.CompareFunc_LE);
            }
            else if (strFuncName.Equals("rup", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_round(RoundFunc.RoundFunc_Up);
            }
            else if (strFuncName.Equals("rdown", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_round(RoundFunc.RoundFunc_Down);
            }
            else if (strFuncName.Equals("strcmp", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_strcmp();
            }
            else if (strFuncName.Equals("if", StringComparison.OrdinalIgnoreCase))
            {
                dRetVal = evalFunc_if();
            }
            else
            {
                // Any other name before '(' is an error, so a typo in a function name fails the
                // whole evaluation.
                StringBuilder strbldTemp = new StringBuilder("実行エラー：関数【");
                strbldTemp.Append(strFuncName);
                strbldTemp.Append("）は評価できない");
                throw new CSolronorExceptionWithMsg(strbldTemp.ToString());
            }

            return dRetVal;
        }

        /// <summary>
        /// max/min関数の評価
        /// </summary>
        /// <param name="bMax"></param>
        /// <returns></returns>
        private decimal evalFunc_maxmin(bool bMax)
        {
            //最初の評価
            decimal dForCompare = expr();
            char ch;
            // After each argument a ',' means another follows; any other non-blank character ends
            // the list and must be ')'. Example: MAX(3, 7, 5) keeps 3, then 7, ignores 5 and
            // returns 7.
            while (skipWhitespace(out ch))
            {
                if (ch == ',')
                {
                    decimal dTargetExpr = expr();
                    if (bMax)
                    {
                        if (dTargetExpr > dForCompare)
                            dForCompare = dTargetExpr;
                    }
                    else
                    {
                        if (dTargetExpr < dForCompare)
                            dForCompare = dTargetExpr;
                    }
                }
                else
                    break;
            }
            if (ch == ')')
                return dForCompare;

            throw new CSolronorExceptionWithMsg("文法エラー：max/minの引数がおかしい");
        }
        //比較用の関数
        private enum CompareFunc { CompareFunc_EQ = 1, CompareFunc_GT = 2, CompareFunc_GE = 3, CompareFunc_LT = 5, CompareFunc_LE = 6 }

        /// <summary>
        /// 比較関数の評価
        /// </summary>
        /// <param name="funcT"></param>
        /// <returns></returns>
        private decimal evalFunc_compare(CompareFunc funcT)
        {
            decimal dRetVal = 0;
            // Exactly two arguments are required; EQ(2, 2) gives 1 and GT(2, 3) gives 0, the same
            // 1/0 values as the == and > operators.
            decimal dExpr0 = expr();
            //カンマ読み出し
            char ch;
            if (skipWhitespace(out ch) && ch == ',')
            {
                decimal dExpr1 = expr();
                //比較関数エンド判定
                if (skipWhitespace(out ch) && ch == ')')
                {
                    switch (funcT)
                    {
                        case CompareFunc.CompareFunc_EQ: dRetVal = ((dExpr0 == dExpr1) ? 1 : 0); break;
                        case CompareFunc.CompareFunc_GT: dRetVal = ((dExpr0 > dExpr1) ? 1 : 0); break;
                        case CompareFunc.CompareFunc_GE: dRetVal = ((dExpr0 >= dExpr1) ? 1 : 0); break;
                        case CompareFunc.CompareFunc_LT: dRetVal = ((dExpr0 < dExpr1) ? 1 : 0); break;
                        case CompareFunc.CompareFunc_LE: dRetVal = ((dExpr0 <= dExpr1) ? 1 : 0); break;
                        default:
                            throw new CSolronorExceptionWithMsg("文法エラー：未実装2項比較関数");
                    }
                }
                else
                    throw new CSolronorExceptionWithMsg("文法エラー：比較関数が）で閉じていない");
            }
            else
                throw new CSolronorExceptionWithMsg("文法エラー：比較関数の引数がおかしい");

            return dRetVal;
        }
        //丸め用の関数種類
        private enum RoundFunc { RoundFunc_Up = 101, RoundFunc_Down = 102 }

        /// <summary>
        /// 丸め関数の評価
        /// </summary>
        /// <param name="funcT"></param>
        /// <returns></returns>
        private decimal evalFunc_round(RoundFunc funcT)
        {
            decimal dRetVal = 0;
            decimal dForBaizu = 0;
            decimal dReverseForBaizu = 0;
            decimal dExpr0 = expr();
            //カンマ読み出し
            char ch;
            bool bRoundEnd = false;
            if (skipWhitespace(out ch))
            {
                if (ch == ')')
                    bRoundEnd = true;
                else if (ch == ',')
                {
                    decimal dExpr1 = expr();
                    //丸め関数エンド判定
                    if (skipWhitespace(out ch) && ch == ')')
                    {
                        bRoundEnd = true;
                        // A digit count of 0 leaves both factors at 0, which the rounding below
                        // treats as no scaling, the same as leaving the second argument out.
                        if (dExpr1 != 0)
                        {
                            // The value is scaled by 10^n, rounded to an integer and scaled back
                            // by 10^-n, with the factors computed through double. Example:
                            // rup(1.234, 2) gives 123.4, ceiling 124, times 0.01 gives 1.24;
                            // rup(1234, -2) gives 12.34, then 13, then 1300; rdown(-1.5) gives -2.
                            dForBaizu = (decimal)Math.Pow(10, (double)dExpr1);
                            dReverseForBaizu = (decimal)Math.Pow(10, (-1) * (double)dExpr1);
                        }
                    }
                }
                if (!bRoundEnd)
                    throw new CSolronorExceptionWithMsg("文法エラー：丸め関数が）で閉じていない");
            }
            else
                throw new CSolronorExceptionWithMsg("文法エラー：丸め関数の引数がおかしい");

            if (bRoundEnd)
            {
                if (dForBaizu != 0)
                    dExpr0 *= dForBaizu;
                switch (funcT)
                {
                    case RoundFunc.RoundFunc_Up: dRetVal = Math.Ceiling(dExpr0); break;
                    case RoundFunc.RoundFunc_Down: dRetVal = Math.Floor(dExpr0); break;
                    default:
                        throw new CSolronorExceptionWithMsg("文法エラー：未実装round関数");
                }
                if (dReverseForBaizu != 0)
                    dRetVal *= dReverseForBaizu;
            }
            return dRetVal;
        }

        /// <summary>
        /// strcmp関数の評価
        /// </summary>
        /// <returns></returns>
        private decimal evalFunc_strcmp()
        {
            decimal dRetVal = 0;
            string strTarget0 = string.Empty;
            string strTarget1 = string.Empty;
            decimal dOptionCaseNoEffect = 0;

            // Both strings come from getStringValue, so each must be a quoted 'text' or a 【name】;
            // a bare number or expression fails with the strcmp error.
            bool bReadOk = getStringValue(out strTarget0);
            if (bReadOk)
            {
                char ch;
                bReadOk = skipWhitespace(out ch);
                if (bReadOk && ch == ',')
                {
                    //ターゲットの文字列を取得する
                    bReadOk = getStringValue(out strTarget1);
                    if (bReadOk)
                    {
                        //strcmpエンド判定OR比較オプション判定
                        bReadOk = skipWhitespace(out ch);
                        if (bReadOk)
                        {
                            bReadOk = false;
                            if (ch == ')')
                                bReadOk = true;
                            else if (ch == ',')
                            {
                                // The optional third argument is an ordinary expression; exactly 1
                                // makes the comparison case-sensitive, and any other value, like
                                // the default 0 when it is omitted, ignores case: strcmp('Abc',
                                // 'abc') is 1, strcmp('Abc', 'abc', 1) is 0.
                                dOptionCaseNoEffect = expr();
                                //戦歴関数エンド判定
                                bReadOk = skipWhitespace(out ch);
                                if (bReadOk && ch == ')')
                                    bReadOk = true;
                                else
                                    bReadOk = false;
                            }
                        }// if (bOk)
                    }// if (bOk)
                }
            }

            if (bReadOk)
            {
                bool bCompareResult = false;
                //文字の大小比較はしない
                if (dOptionCaseNoEffect == 1)
                    bCompareResult = strTarget0.Equals(strTarget1);
                else
                    bCompareResult = strTarget0.Equals(strTarget1, StringComparison.OrdinalIgnoreCase);
                dRetVal = bCompareResult ? 1 : 0;
            }
            else
                throw new CSolronorExceptionWithMsg("文法エラー：strcmpで失敗");

            return dRetVal;
        }

        /// <summary>
        /// 文字列値を取得する
        /// </summary>
        /// <param name="strValue"></param>
        /// <returns></returns>
        private bool getStringValue(out string strValue)
        {
            // A quoted string is taken verbatim up to the next single quote, with no escaping, so
            // it cannot contain a quote; a 【name】 takes the variable's text. Any other first
            // character, or end of input, returns false.
            strValue = string.Empty;
            char ch;
            bool bRet = skipWhitespace(out ch);
            if (bRet)
            {
                bRet = false;
                //文字列定数なら文字をそのまま取得
                if (ch == '\'')
                {
                    bRet = getTokenStr((char)0, ref strValue, '\'');
                }
                //変数式？
                else if (ch == '【')
                {
                    string strWork = string.Empty;
                    bRet = getTokenStr((char)0, ref strWork, '】');
                    if (bRet)
                    {
                        // In a skipped if branch this yields an empty string without any lookup.
                        bRet = evalHensuuValueStr(strWork, out strValue);
                    }
                }
            }// if (bRet)

            return bRet;
        }

        /// <summary>
        /// if関数の評価
        /// </summary>
        /// <returns></returns>
        private decimal evalFunc_if()
        {
            // The condition is evaluated in the current mode, so inside a skipped branch its
            // variables also read as 1.
            decimal dRetVal = 0;
            decimal dExpr0 = expr();
            bool bResult = dExpr0 != 0;
            decimal dExpr1 = 0;
            decimal dExpr2 = 0;
            //カンマ読み出し
            char ch;
            bool bOk = false;
            if (skipWhitespace(out ch) && ch == ',')
            {
                // Both branches are always parsed, because the stream must move past them, but
                // only the chosen one looks up variables. Example: if(【a】 != 0, 10 / 【a】, 0) with
                // a = "0": the condition gives 0, the second argument is parsed with lookup off so
                // 【a】 reads as 1 and no division error is raised, and the result is 0.
                dExpr1 = exprEx(bResult);
                //カンマ読み出し
                if (skipWhitespace(out ch) && ch == ',')
                {
                    dExpr2 = exprEx(!bResult);
                    //IF関数エンド判定
                    if (skipWhitespace(out ch) && ch == ')')
                        bOk = true;
                    else
                        bOk = false;
                }
                else
                    bOk = false;
            }
            else
                bOk = false;

            if (bOk)
            {
                dRetVal = bResult ? dExpr1 : dExpr2;
            }
            else
                throw new CSolronorExceptionWithMsg("文法エラー：if関数で引数がおかしい");
            return dRetVal;
        }

        /// <summary>
        /// 子部分式を評価する場所をコントロールしたexpr派生関数
        /// 評価しないモードだと0で評価してしまうトークンがあるのでこれを防ぐ
        /// </summary>
        /// <param name="bEvalHensuu"></param>
        /// <returns></returns>
        private decimal exprEx(bool bEvalHensuu)
        {
            // Inside a skipped branch nested if calls stay unevaluated whatever their condition;
            // the previous mode is restored afterwards.
            bool bBackUp = m_bEvalHensuu;
            m_bEvalHensuu = bBackUp && bEvalHensuu;
            decimal dRes = expr();
            m_bEvalHensuu = bBackUp;
            return dRes;
        }

        //変数を評価モード
        protected bool m_bEvalHensuu = true;
    }
}
