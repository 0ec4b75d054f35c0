using System;

namespace JalsaLia.SolronorBase.Eval
{
    /// <summary>
    /// エラーメッセージ付例外クラス
    /// </summary>
    internal class CSolronorExceptionWithMsg : Exception
    {
        /// <summary>
        /// メッセージ付コンストラクタ
        /// </summary>
        /// <param name="msg"></param>
        public CSolronorExceptionWithMsg(string msg) : base(msg) { }
    }
}
