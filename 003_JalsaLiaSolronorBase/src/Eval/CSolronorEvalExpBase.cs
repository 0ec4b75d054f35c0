/*
 * Evaluates an arithmetic and logical expression, read one character at a time from the inherited
 * stream, to a decimal by recursive descent. evalExpression calls expr, which calls term, fact,
 * part and const_func in turn, one method per precedence level from && and || down to * and /, so
 * a lower level finishes before the level above applies its operator. Every level reads operators
 * through match_token, which consumes an operator only when it matches and otherwise leaves the
 * next non-blank character unread. Operands not in parentheses are passed to the abstract
 * _ov_evalConstant, which a derived class implements. Errors are raised as
 * CSolronorExceptionWithMsg and turned into a false result with a message.
 */
using System;
using System.Collections.Generic;

namespace JalsaLia.SolronorBase.Eval
{
    /// <summary>
    /// 式の評価
    /// 
    /// 仕様は以下参照
    /// http://learn.microsoft.com/ja-jp/dotnet/csharp/language-reference/language-specification/expressions#terms-and-factors アクセス済：2023/03/16
    /// </summary>
    internal abstract class CSolronorEvalExpBase : CSolronorInputCharIt_CSolronorString
    {
        //                http://learn.microsoft.com/ja-jp/dotnet/csharp/language-reference/operators/operator-precedence アクセス済：2023/03/16
        //                上記優先順位に基づく

        /// 式の文法
        /// exp ::= term (({&&}|{||}) term)*
        /// term ::= fact (({==}|{!=}|{<=}|{<}|{>=}|{>}) fact)*
        /// fact ::= part (({+}|{-}) part)*
        /// part ::= const_func (({*}|{/}) const_func)*
        /// const_func ::= {-}? ({\(} exp {\)} | const | func | hensuu)
        /// const ::= number
        /// func ::= identifier( args ) ... identifier は MAX, MIN, EQ, GT, GE, LT, LE, rup, rdown, strcmp, if
        /// hensuu ::= {【} hensuuName {】}

        /// <summary>
        /// トークン生成テーブル
        /// </summary>
        static List<TokenTable> token_table = new List<TokenTable>
        {
          new TokenTable( EXPRESS_AND,    "&&" )
        , new TokenTable( EXPRESS_OR,     "||" )
        , new TokenTable( EXPRESS_EQ,     "==" )
        , new TokenTable( EXPRESS_NE,     "!=" )
        , new TokenTable( EXPRESS_LE,     "<=" )
        , new TokenTable( EXPRESS_LT,     "<" )
        , new TokenTable( EXPRESS_GE,     ">=" )
        , new TokenTable( EXPRESS_GT,     ">" )
        , new TokenTable( EXPRESS_PLUS,   "+" )
        , new TokenTable( EXPRESS_MINUS,  "-" )
        , new TokenTable( EXPRESS_MULT,   "*" )
        , new TokenTable( EXPRESS_DIV,    "/" )
        , new TokenTable( EXPRESS_LPAREN, "(" )
        , new TokenTable( EXPRESS_RPAREN, ")" )
        , new TokenTable( EXPRESS_ERROR,  string.Empty )
        };

        //各演算子
        private const uint EXPRESS_AND = 0x00000001;
        /// <summary>
        /// Each operator has its own bit so a caller can pass several as one OR-ed mask to
        /// match_token, e.g. EXPRESS_PLUS | EXPRESS_MINUS is 0x300; the table's last entry pairs
        /// EXPRESS_ERROR (0) with an empty string and ends the search.
        /// </summary>
        private const uint EXPRESS_OR = 0x00000002;
        private const uint EXPRESS_EQ = 0x00000004;
        private const uint EXPRESS_NE = 0x00000008;
        private const uint EXPRESS_LE = 0x00000010;
        private const uint EXPRESS_LT = 0x00000020;
        private const uint EXPRESS_GE = 0x00000040;
        private const uint EXPRESS_GT = 0x00000080;
        private const uint EXPRESS_PLUS = 0x00000100;
        private const uint EXPRESS_MINUS = 0x00000200;
        private const uint EXPRESS_MULT = 0x00000400;
        private const uint EXPRESS_DIV = 0x00000800;
        private const uint EXPRESS_LPAREN = 0x00001000;
        private const uint EXPRESS_RPAREN = 0x00002000;
        /// エラー
        private const uint EXPRESS_ERROR = 0x00000000;

        //------------------------------------------------------------
        // 式の評価(派生クラスで定数式、関数トークンの評価を実装)
        //------------------------------------------------------------
        /// <summary>
        /// 定数式の評価
        /// </summary>
        /// <returns></returns>
        protected abstract decimal _ov_evalConstant(char ch);
        /// <summary>
        /// 式の評価（呼び出し元）
        /// </summary>
        /// <param name="retVal"></param>
        /// <param name="strErrMsg"></param>
        /// <returns></returns>
        public bool evalExpression(out decimal retVal, out string strErrMsg)
        {
            // Both outputs are set first so they hold 0 and an empty message on every return path.
            retVal = 0;
            strErrMsg = string.Empty;
            try
            {
                // Parsing starts at the stream's current position and stops at the first character
                // that no level can use.
                retVal = expr();
                return true;
            }
            catch (CSolronorExceptionWithMsg ex)
            {
                strErrMsg = ex.Message;
                return false;
            }
            catch (Exception)
            {
                // Any other exception, such as an OverflowException from decimal arithmetic, is
                // reported with this fixed message instead of its own.
                strErrMsg = "未サポート例外が発生";
                return false;
            }
        }
        //------------------------------------------------------------
        // 再帰下降式の式評価(再帰下降構文解析)
        //------------------------------------------------------------
        /// <summary>
        /// expr -> term { '&&' term | '||' term }
        /// </summary>
        /// <returns></returns>
        protected decimal expr()
        {
            decimal ret = term();

            bool bEnd = false;
            while (bEnd != true)
            {
                decimal n;
                // The mask limits the search to && and ||; any other result, including
                // EXPRESS_ERROR at end of input, ends the loop and leaves the next character for
                // the caller, which is how a function's argument list later finds its ',' or ')'.
                switch (match_token(EXPRESS_AND | EXPRESS_OR))
                {
                    case EXPRESS_AND:
                        // The right operand is always evaluated, with no short-circuit, so "0 &&
                        // 1/0" still throws the division error; results are normalised to 1 or 0,
                        // e.g. "2 && 3" gives 1.
                        n = term();
                        ret = ((ret != 0) && (n != 0)) ? 1 : 0;
                        break;
                    case EXPRESS_OR:
                        n = term();
                        ret = ((ret != 0) || (n != 0)) ? 1 : 0;
                        break;
                    default:
                        bEnd = true;
                        break;
                }
            }
            return ret;
        }
        /// <summary>
        /// term -> fact { '==' fact | '!=' fact | '<=' fact | '<' fact | '>=' fact | '>' fact }
        /// </summary>
        /// <returns></returns>
        protected decimal term()
        {
            decimal ret = fact();

            bool bEnd = false;
            while (bEnd != true)
            {
                // Comparisons chain left to right on the previous 1/0 result: "3 > 2 > 1" becomes
                // (3 > 2) = 1, then 1 > 1 = 0.
                switch (match_token(EXPRESS_EQ | EXPRESS_NE | EXPRESS_LE | EXPRESS_LT | EXPRESS_GE | EXPRESS_GT))
                {
                    case EXPRESS_EQ:
                        ret = (ret == fact()) ? 1 : 0;
                        break;
                    case EXPRESS_NE:
                        ret = (ret != fact()) ? 1 : 0;
                        break;
                    case EXPRESS_LE:
                        ret = (ret <= fact()) ? 1 : 0;
                        break;
                    case EXPRESS_LT:
                        ret = (ret < fact()) ? 1 : 0;
                        break;
                    case EXPRESS_GE:
                        ret = (ret >= fact()) ? 1 : 0;
                        break;
                    case EXPRESS_GT:
                        ret = (ret > fact()) ? 1 : 0;
                        break;
                    default:
                        bEnd = true;
                        break;
                }
            }
            return ret;
        }
        /// <summary>
        /// fact -> part { '+' part | '-' part }
        /// </summary>
        /// <returns></returns>
        protected decimal fact()
        {
            decimal ret = part();

            bool bEnd = false;
            while (bEnd != true)
            {
                // Addition and subtraction are left-associative: "10 - 4 - 3" gives (10 - 4) - 3 =
                // 3.
                switch (match_token(EXPRESS_PLUS | EXPRESS_MINUS))
                {
                    case EXPRESS_PLUS:
                        ret += part();
                        break;
                    case EXPRESS_MINUS:
                        ret -= part();
                        break;
                    default:
                        bEnd = true;
                        break;
                }
            }
            return ret;
        }
        /// <summary>
        /// part -> const_func { '*' const_func | '/' const_func }
        /// </summary>
        /// <returns></returns>
        protected decimal part()
        {
            //数値もしくは括弧で括られた部分式を取得
            decimal ret = const_func();

            bool bEnd = false;
            while (bEnd != true)
            {
                switch (match_token(EXPRESS_MULT | EXPRESS_DIV))
                {
                    case EXPRESS_MULT:
                        ret *= const_func();
                        break;
                    case EXPRESS_DIV:
                        // The divisor is checked before dividing, so a zero divisor raises the
                        // message exception rather than the DivideByZeroException that decimal
                        // division would throw.
                        decimal dTemp = const_func();
                        if (dTemp == 0)
                            throw new CSolronorExceptionWithMsg("０で割ろうとしました");
                        ret /= dTemp;
                        break;
                    default:
                        bEnd = true;
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// const_func -> {-} ( '(' expr ')' | 定数式 )
        /// </summary>
        /// <returns></returns>
        protected decimal const_func()
        {
            decimal dRetVal;
            uint uiMode;

            // At most one leading minus is taken and applies to the whole operand, so it binds
            // tighter than * and /: "-2 * 3" is (-2) * 3.
            uiMode = match_token(EXPRESS_MINUS);
            // A parenthesis restarts at expr, the lowest precedence, and the matching ')' must be
            // the next token after it.
            if (match_token(EXPRESS_LPAREN) != EXPRESS_ERROR)
            {
                dRetVal = expr();
                if (match_token(EXPRESS_RPAREN) == EXPRESS_ERROR)
                    throw new CSolronorExceptionWithMsg("括弧が一致しません");
            }
            else
            {
                char ch;
                // End of input where an operand is expected, e.g. "1 +", is a grammar error.
                if (!skipWhitespace(out ch))
                    throw new CSolronorExceptionWithMsg("文法エラー：定数式がありません");

                // The character is already consumed and is passed on so the derived class can
                // treat it as the operand's first character.
                dRetVal = _ov_evalConstant(ch);
            }
            // uiMode is EXPRESS_MINUS when a minus was matched and EXPRESS_ERROR (0) otherwise,
            // giving a factor of -1 or 1.
            return dRetVal * ((uiMode != EXPRESS_ERROR) ? (-1) : 1);
        }

        /// <summary>
        /// トークンのマッチング
        /// </summary>
        /// <param name="uiMode"></param>
        /// <returns></returns>
        protected uint match_token(uint uiMode)
        {
            char ch;
            // Leading whitespace is consumed and stays consumed; the first non-blank character is
            // put back so the table search can read it again.
            bool bRes = skipWhitespace(out ch);
            if (!bRes)
            {
                return EXPRESS_ERROR;
            }
            ungetChar(ch);

            int i;
            // Only entries whose bit is in the mask are tried, in table order; "<=" and ">=" come
            // before "<" and ">" so the two-character form wins. If none matches, the loop stops
            // at the empty-string sentinel and its mode, EXPRESS_ERROR, is returned.
            for (i = 0; !string.IsNullOrEmpty(token_table[i].str); i++)
            {
                if ((token_table[i].mode & uiMode) != 0)
                {
                    bRes = compareStreamString(token_table[i].str);
                    if (bRes)
                        break;
                }
            }
            return token_table[i].mode;
        }

        /// <summary>
        /// ストリームから文字列比較
        /// </summary>
        /// <param name="pszStr"></param>
        /// <returns></returns>
        protected bool compareStreamString(string pszStr)
        {
            bool bRes = false;

            // An empty remainder means every character of the token has matched; this ends the
            // recursion.
            if (string.IsNullOrEmpty(pszStr))
            {
                bRes = true;
            }
            else
            {
                char ch;
                bRes = getChar(out ch);
                if (bRes)
                {
                    if (ch.Equals(pszStr[0]))
                    {
                        // Each level matches one character and recurses on the rest; on a later
                        // mismatch each level puts its own character back, so trying "<=" on "<x"
                        // pushes back 'x' and then '<', and the stream must hand them back
                        // last-in-first-out to read "<x" again.
                        bRes = compareStreamString(pszStr.Substring(1));
                        if (!bRes)
                            ungetChar(ch);
                    }
                    else
                    {
                        ungetChar(ch);
                        bRes = false;
                    }
                }
            }

            return bRes;
        }

        /// <summary>
        /// 空白読み飛ばし
        /// 空白以外を取得したら終了
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        protected bool skipWhitespace(out char ch)
        {
            bool bRes = false;

            do
            {
                // Returns false only at end of input; otherwise ch is the first non-whitespace
                // character, already consumed.
                bRes = getChar(out ch);
            } while (bRes && char.IsWhiteSpace(ch));

            return bRes;
        }

        /// <summary>
        /// トークン生成用テーブル構造体
        /// </summary>
        private struct TokenTable
        {
            /// <summary>
            /// mode is the operator's bit and str the exact text that must appear in the input for
            /// it.
            /// </summary>
            public uint mode;
            public string str;

            public TokenTable(uint mode, string str)
            {
                this.mode = mode;
                this.str = str;
            }
        }
    }
}
