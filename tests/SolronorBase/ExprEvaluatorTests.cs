/*
 * Tests the expression evaluator through two helpers: Eval asserts success and returns the decimal
 * result, and Error asserts failure and returns the message. The cases cover arithmetic and logic
 * operators, 【】-bracketed variables looked up in a string dictionary, built-in functions, parsing
 * under a culture whose decimal separator is a comma, and the text of error messages.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using JalsaLia.SolronorBase;
using Xunit;

namespace JalsaLia.Tests.SolronorBase
{
    public class ExprEvaluatorTests
    {
        /// <summary>
        /// A null variable map is replaced by an empty one. If evaluation fails, the evaluator's
        /// error text becomes the assertion message.
        /// </summary>
        static decimal Eval(string expr, Dictionary<string, string> vars = null)
        {
            decimal d;
            string err;
            Assert.True(ExprEvaluator.evalExpression(expr, vars ?? new Dictionary<string, string>(), out d, out err), err);
            return d;
        }

        /// <summary>
        /// Unlike Eval, this passes vars on as given, so a null map reaches the evaluator; that is
        /// how the missing-table message is provoked.
        /// </summary>
        static string Error(string expr, Dictionary<string, string> vars = null)
        {
            decimal d;
            string err;
            Assert.False(ExprEvaluator.evalExpression(expr, vars, out d, out err));
            return err;
        }

        [Fact]
        public void EvaluatesOperatorsVariablesAndFunctions()
        {
            var vars = new Dictionary<string, string> { { "金額", "1000" }, { "率", "0.05" }, { "名", "abc" } };
            Assert.Equal(7m, Eval("1 + 2 * 3"));
            Assert.Equal(9m, Eval("(1 + 2) * 3"));
            Assert.Equal(-1m, Eval("-(3 - 2)"));
            // Comparisons and && evaluate to 1 for true.
            Assert.Equal(1m, Eval("2 > 1 && 1 == 1"));
            Assert.Equal(1050m, Eval("【金額】 * (1 + 【率】)", vars));
            Assert.Equal(7m, Eval("max(3, 7, 5)"));
            // rup rounds up at the given number of decimals: 1.234 to two places becomes 1.24.
            Assert.Equal(1.24m, Eval("rup(1.234, 2)"));
            Assert.Equal(10m, Eval("if(【金額】 > 500, 10, 20)", vars));
            // if evaluates only the branch it picks, so the undefined 【無い】 in the unused branch
            // raises no error, even inside a nested if.
            Assert.Equal(20m, Eval("if(0, 【無い】, 20)", vars));
            Assert.Equal(20m, Eval("if(0, if(【金額】, 【無い】, 1), 20)", vars));
            // strcmp of abc and ABC gives 1 by default and 0 with a third argument of 1, which
            // makes the two compare equal.
            Assert.Equal(1m, Eval("strcmp(【名】, 'ABC')", vars));
            Assert.Equal(0m, Eval("strcmp(【名】, 'ABC', 1)", vars));
            decimal d;
            string err;
            // This overload takes no variable table; 10 / 4 gives 2.5, so division is not integer
            // division.
            Assert.True(ExprEvaluator.evalExpression("10 / 4", out d, out err));
            Assert.Equal(2.5m, d);
        }

        [Fact]
        public void ReadsFractionsWhateverTheCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so a culture-dependent parse would
            // misread 1.5. The finally block restores the thread's culture for the tests that
            // follow.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(2.5m, Eval("1.5 + 1"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ReportsErrorsAsMessages()
        {
            Assert.Contains("０で割ろうとしました", Error("1 / (2 - 2)"));
            // A null table with a variable reference fails with the table-not-set message, while
            // an empty table gives a message naming the missing variable.
            Assert.Contains("変数テーブルが設定されていない", Error("【x】 + 1"));
            Assert.Contains("【x】", Error("【x】 + 1", new Dictionary<string, string>()));
            // if with only two arguments is rejected with its own message.
            Assert.Contains("if関数で引数がおかしい", Error("if(1, 2)", new Dictionary<string, string>()));
        }
    }
}
