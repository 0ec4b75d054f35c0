using System;

namespace TalbeRel.Excel.Format
{
	#region enum _enumFormatLocalType
	/// <summary>
	/// ローカルフォーマットタイプ。スタイルシートにはならない
	/// </summary>
	public enum FormatLocalType
	{
		/// <summary>
		/// Miteigi is 0, so an unset field defaults to it and is treated like String.
		/// </summary>
		Miteigi,		// 未定義。文字列と同じ
		String,			// 文字列
		Number,			// 数値
		Number3Kugiri,	// 3桁区切り
		Double,			// 浮動小数
		Date,			// 日付
	}

	#endregion enum _enumFormatLocalType

}
