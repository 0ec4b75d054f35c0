namespace TalbeRel.CSV
{
    /// <summary>
    /// Fieldの配列をCSV形式に変換するインターフェイス
    /// </summary>
	public interface IXSVFormatter
	{
        /// <summary>
        /// Fieldの配列をCSV形式に変換
        /// </summary>
        /// <param name="fields">Fieldの配列</param>
        /// <returns>CSV形式の文字列</returns>
        string Format(string[] fields);
	}
}
