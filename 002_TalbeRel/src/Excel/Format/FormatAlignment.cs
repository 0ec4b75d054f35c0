namespace TalbeRel.Excel.Format
{
	/// <summary>
	/// フォーマットの位置揃え指定
	/// </summary>
	public enum FormatAlignment
	{
		/// <summary>
		/// Normal is 0, so it is the default for an unset field.
		/// </summary>
		Normal,			// デフォルト
		Left,			// 左揃え
		Right,			// 右揃え
		Center			// センタリング
	}
}
