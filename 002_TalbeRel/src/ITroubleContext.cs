using System;

namespace TalbeRel
{
	/// <summary>
	/// 異常現象が発生したときのインターフェイスです。
	/// </summary>
	public interface ITroubleContext
	{
		/// <summary>
		/// 発生時間
		/// </summary>
		DateTime TimeStamp { get; }
		/// <summary>
		/// ユーザーへ提示する場合のメッセージ
		/// </summary>
		string Message { get; }
		/// <summary>
		/// 発生した例外
		/// </summary>
		Exception Exception { get; }
	}
}
