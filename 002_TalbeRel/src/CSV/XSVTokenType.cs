/*
 * Token kinds a tokenizer reports; Init, zero, is the default.
 */
namespace TalbeRel.CSV
{
	/// <summary>
	/// XSVの各トークンの種別
	/// </summary>
	public enum XSVTokenType
	{
		Init = 0,
		Field,
		Delimiter,
		EndOfRecord,
		EndOfStream,
	}
}
