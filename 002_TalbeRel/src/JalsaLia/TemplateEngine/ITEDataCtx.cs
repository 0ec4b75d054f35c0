namespace JalsaLia.TemplateEngine
{
	/// <summary>
	/// Each member resolves an expression string. Single values, collection counts and enumeration
	/// contexts are looked up separately.
	/// </summary>
	public interface ITEDataCtx
	{
		/// <summary>
		/// 単純な文字列を返す。
		/// </summary>
		/// <param name="expr"></param>
		/// <returns></returns>
		string GetStringValue(string expr);

		/// <summary>
		/// 該当するコレクションの件数を返します
		/// </summary>
		/// <param name="expr"></param>
		/// <returns>該当件数</returns>
		long GetCollectionCount(string expr);

		/// <summary>
		/// コレクション用のITEDataEnumCtxを返します
		/// </summary>
		/// <param name="expr"></param>
		/// <returns>ITEDataEnumCtx</returns>
		ITEDataEnumCtx GetEnumCtx(string expr);
	}
}
