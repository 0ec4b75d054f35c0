namespace TalbeRel.Excel.Format
{
	/// <summary>
	/// ソートタイプ
	/// </summary>
	public enum ColInfSortOrderBy
	{
		/// <summary>
		/// 無し
		/// </summary>
		None,
		/// <summary>
		/// 昇順
		/// </summary>
		Asc,
		/// <summary>
		/// 降順
		/// </summary>
		Desc
	}
}
