namespace TalbeRel.Excel
{
	/// <summary>
	/// アウトプットフォーマットタイプ
	/// </summary>
	public enum FormatType
	{
		/// <summary>
		/// CSV is 0, so it is the default for an unset field.
		/// </summary>
		CSV,
		Excel
	}
}
