/*
 * Holds the outcome of an API call: a success flag, a status string, a typed result and an
 * exception. Callers check Succeeded before reading Result.
 */
using System.Runtime.InteropServices;
using System;

namespace JalsaLia.UI.InputSupport
{
    /// <summary>
    /// API結果のベースクラス
    /// </summary>
    [ComVisible(false)]
    public class APIResultBase<T> : IAPIResult<T>
    {
        /// <summary>
        /// Starts as a failure with an empty status. A result that is never filled in therefore
        /// reads as unsuccessful, and Result is default(T), which is null for strings.
        /// </summary>
        public APIResultBase()
        {
            Succeeded = false;
            Status = string.Empty;
            Result = default(T);
            InnerException = null;
        }

        /// <summary>
        /// API通信が成功したか
        /// </summary>
        public bool Succeeded { get; set; }

        /// <summary>
        /// 通信結果
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 処理結果
        /// </summary>
        public T Result { get; set; }

        /// <summary>
        /// 処理がオープンされなかった理由
        /// </summary>
        public Exception InnerException { get; set; }


    }
}
