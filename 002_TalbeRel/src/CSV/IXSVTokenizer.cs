using System;

namespace TalbeRel.CSV
{
    /// <summary>
    /// CSVの各トークンを切り出すためのインターフェイス
    /// </summary>
	public interface IXSVTokenizer : IDisposable
	{
        /// <summary>
        /// 現在指し示しているトークンの種別を取得します。
        /// </summary>
        XSVTokenType TokenType { get; }
        
        /// <summary>
        /// 現在指し示しているトークンの値を取得します。
        /// </summary>
        string TokenValue { get; }

        /// <summary>
        /// 次トークンを示します。
        /// </summary>
        void NextToken();
	}
}
