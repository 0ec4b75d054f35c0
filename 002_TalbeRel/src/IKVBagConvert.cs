namespace TalbeRel
{
	/// <summary>
	/// IKVBag(KeyValueBag)へ変換を行うインターフェイスです。
	/// </summary>
	public interface IKVBagConvert
	{
		/// <summary>
		/// KeyValueBagから初期化します。
		/// </summary>
		/// <param name="kvb">変換元KeyValueBag</param>
		void FromKVBag(IKVBag kvb);
		/// <summary>
		/// このオブジェクトをKeyValueBagへ変換します。
		/// </summary>
		/// <returns>変換された後のKeyValueBag</returns>
		IKVBag ToKVBag();
	}
}
