/*
 * Turns an exception and its chain of inner exceptions into plain log text.
 */
using System;
using System.Text;

namespace TalbeRel.Logging.Util
{
    /// <summary>
    /// 例外をログ用のテキストにする
    /// </summary>
    public static class TextExceptionFormatter
    {
        /// <summary>
        /// 例外の型、メッセージ、スタックトレースを内部例外まで順に並べる
        /// </summary>
        public static string FormatException(Exception ex)
        {
            var sb = new StringBuilder();
            for (var e = ex; e != null; e = e.InnerException)
            {
                // The separator goes before every exception except the outermost one.
                if (e != ex) sb.AppendLine("--- Inner Exception ---");
                sb.AppendLine(e.GetType().FullName + ": " + e.Message);
                // StackTrace is null for an exception that was never thrown, so that line is
                // skipped.
                if (e.StackTrace != null) sb.AppendLine(e.StackTrace);
            }
            return sb.ToString();
        }
    }
}
