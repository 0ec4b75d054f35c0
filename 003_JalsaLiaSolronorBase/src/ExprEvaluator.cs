/*
 * Public entry points: each call builds a new evaluator, loads the expression text and evaluates
 * it, returning true with the value or false with a message. The overload without a table passes
 * null, so numbers and functions still work but any 【name】 fails with the table-not-set error.
 */
using System.Collections.Generic;
using JalsaLia.SolronorBase.Eval;

namespace JalsaLia.SolronorBase
{
    public static class ExprEvaluator
    {
        /// <summary>
        /// 式の評価（変数なし）
        /// </summary>
        /// <param name="strExpr"></param>
        /// <param name="dResult"></param>
        /// <returns></returns>
        public static bool evalExpression(string strExpr, out decimal dResult, out string strErrMsg)
        {
            var eval = new CSolronorEvalExpWithVariables();
            //ソース文字列を設定する
            eval.initDataSource(strExpr);

            return eval.evalExpression(out dResult, out strErrMsg, null);
        }
        /// <summary>
        /// 式の評価（変数あり）
        /// </summary>
        /// <param name="strExpr"></param>
        /// <param name="nvVariableTable"></param>
        /// <param name="dResult"></param>
        /// <returns></returns>
        public static bool evalExpression(string strExpr, Dictionary<string, string> nvVariableTable, out decimal dResult, out string strErrMsg)
        {
            var eval = new CSolronorEvalExpWithVariables();
            //ソース文字列を設定する
            eval.initDataSource(strExpr);
            // Variables are looked up with the text between 【 and 】 as written, and their values
            // are parsed as decimals.
            return eval.evalExpression(out dResult, out strErrMsg, nvVariableTable);
        }
    }
}
