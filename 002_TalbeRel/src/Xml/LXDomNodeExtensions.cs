using System.Xml;
using TalbeRel.IO;

namespace TalbeRel.Xml {
	/// <summary>
	/// C# XML Wrapper
	/// </summary>
	public static class LXDomNodeExtensions {
		/// <summary>
		/// インスタンスのXPathに一致する要素を取得して、
		/// 要素の値を返す
		/// </summary>
		/// <param name="xpathExpr">XPath表現</param>
		/// <returns>要素の値</returns>
		public static string GetXPathStringValue(this XmlNode nd, string xpathExpr) {
			// A null node or no match gives null. A malformed XPath still throws.
			if (nd == null) return null;
			XmlNode x = nd.SelectSingleNode(xpathExpr);
			if (x == null) return null;
			return x.InnerText;
		}
		/// <summary>
		/// 子要素を追加して、生成したインスタンスを返す
		/// </summary>
		/// <param name="tagName">要素名</param>
		/// <returns>新しい要素のインスタンス</returns>
		public static XmlElement AppendNewChildElement(this XmlNode nd, string tagName) {
			return AppendNewChildElement(nd, tagName, null);
		}
		/// <summary>
		/// 子要素を追加して、生成したインスタンスを返す
		/// </summary>
		/// <param name="value">要素テキスト</param>
		/// <returns>新しい要素のインスタンス</returns>
		public static XmlElement AppendNewChildElement(this XmlNode nd, string tagName, string value) {
			// Only element nodes get children. Other node types give null.
			if (nd != null && nd.NodeType == XmlNodeType.Element) {
				XmlElement newEl = nd.OwnerDocument.CreateElement(tagName);
				// A null or empty value leaves the element without text, producing <tag/>.
				if (!string.IsNullOrEmpty(value)) newEl.InnerText = value;
				nd.AppendChild(newEl);
				return newEl;
			} else {
				return null;
			}
		}
	}
}
