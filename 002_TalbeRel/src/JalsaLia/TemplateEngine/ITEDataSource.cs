namespace JalsaLia.TemplateEngine
{
	/// <summary>
	/// テンプレートエンジンに渡すデータソース
	/// </summary>
	public interface ITEDataSource : ITEDataCtx
	{
	}

	/// <summary>
	/// コレクションの要素を表すデータコンテキスト
	/// </summary>
	public interface ITEDataEnumCtx : ITEDataCtx
	{
	}
}
