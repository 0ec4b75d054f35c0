using System.Collections.Generic;

namespace JalsaLia.TemplateEngine.GenText
{
	/// <summary>
	/// テンプレートフォーマットの種別
	/// </summary>
	internal enum FormatType
	{
		/// <summary>
		/// すべて
		/// </summary>
		All = 0,
		/// <summary>
		/// リスト出力の直下
		/// </summary>
		List = 1,
		/// <summary>
		/// システムフォーマット
		/// </summary>
		System = 2
	}

	/// <summary>
	/// 文字列変換種別
	/// </summary>
	internal enum StringConvertType
	{
		#region 英語関係
		/// <summary>
		/// ProperCase (3) equals Uppercase | Lowercase, so the English values cannot be combined as
		/// flags. The Japanese values from 4 up are distinct bits.
		/// </summary>
		Uppercase = 1,  //大文字
		Lowercase = 2,  // 小文字
		ProperCase = 3, // 最初の文字のみ大文字, 残りは小文字
		#endregion
		#region 日本語変換関係
		Wide = 4,       // 半角を全角に
		Nallow = 8,     // 全角を半角に
		Katakana = 16,  // ひらがなを全角カタカナに
		Hiragana = 32,  // カタカナをひらがなに
		#endregion
	}
}
