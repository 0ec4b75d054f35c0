using System.Xml;

namespace TalbeRel.Xml
{
	/// <summary>
	/// XML変換インターフェイス
	/// </summary>
	public interface IXmlConvert
	{
		/// <summary>
		/// 自身を指定のXmlNodeに関連づけて内容を保存します。
		/// </summary>
		/// <param name="nd">XmlNode</param>
		void ToXml(XmlNode nd);
		/// <summary>
		/// 自身を指定のXmlNodeに従って初期化します。
		/// </summary>
		/// <param name="nd">XmlNode</param>
		void FromXml(XmlNode nd);
	}
}
