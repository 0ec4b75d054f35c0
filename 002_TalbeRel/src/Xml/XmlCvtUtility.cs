using System;
using System.Linq;
using System.Xml;
using TalbeRel.IO;

namespace TalbeRel.Xml {
	/// <summary>
	/// Element and attribute lookups here ignore name case. Attributes are created with lowercase
	/// names.
	/// </summary>
	public class XmlCvtUtility {
		/// <summary>
		/// Xmlドキュメントを生成する
		/// </summary>
		/// <returns>XmlDocument</returns>
		public static XmlDocument CreateDocument() {
			XmlDocument doc = new XmlDocument();
			// The declaration is the first child, so Save writes an utf-8 declaration before the
			// root.
			doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
			return doc;
		}

		/// <summary>
		/// 指定されたXmlNodeの階層下に、新たにエレメントを生成し要素名でラベルづけを行う
		/// </summary>
		/// <param name="nd">対象XmlNode</param>
		/// <param name="elName">エレメント名</param>
		/// <returns>生成したXmlNode</returns>
		public static XmlNode AddElement(XmlNode nd, string elName) {
			if (nd == null) throw new ArgumentNullException("XmlNode nd");
			if (StringUtility.IsBlank(elName)) throw new ArgumentNullException("string elName");

			// A document has no OwnerDocument, so it serves as its own factory.
			XmlDocument xmlDoc = nd as XmlDocument;
			if (xmlDoc == null) {
				xmlDoc = nd.OwnerDocument;
			}
			if (xmlDoc == null) throw new Exception("XmlDocumentが取得できません");

			XmlNode newEl = xmlDoc.CreateElement(elName);
			return nd.AppendChild(newEl);
		}
		/// <summary>
		/// 指定されたXmlNodeの階層下に、新たにエレメントを生成し要素名と値でラベルづけを行う
		/// </summary>
		/// <param name="nd">対象XmlNode</param>
		/// <param name="elName">エレメント名</param>
		/// <param name="elValue">エレメント値</param>
		public static void AddElementValue(XmlNode nd, string elName, string elValue) {
			XmlNode newEl = AddElement(nd, elName);
			if (newEl == null) {
				throw new Exception(elName + "を追加できませんでした");
			}
			newEl.InnerText = elValue;

		}
		/// <summary>
		/// 指定されたXmlNodeの階層下にある要素を、要素名から見つけ出し
		/// 見つかったエレメントを取得する
		/// </summary>
		/// <param name="nd">対象XmlNode</param>
		/// <param name="elName">エレメント名</param>
		/// <returns>見つけ出したXmlNode</returns>
		public static XmlNode GetElement(XmlNode nd, string elName) {

			// Precondition: nd has only element children. The foreach casts each child to
			// XmlElement, and text or comment nodes throw InvalidCastException. The first match in
			// document order wins.
			foreach (XmlElement el in nd.ChildNodes) {
				if (el.Name.ToLower() == elName.ToLower()) {
					return el; // 見つけ出したXmlNodeを返す
				}
			}
			return null; // 見つからなかった
		}
		/// <summary>
		/// 指定されたXmlNodeの階層下にある要素を、要素名から見つけ出し
		/// 見つけ出した要素の値を取得する
		/// </summary>
		/// <param name="nd">対象XmlNode</param>
		/// <param name="elName">エレメント名</param>
		/// <returns>見つけ出したXmlNodeのInnerText</returns>
		public static string GetElementValue(XmlNode nd, string elName) {
			XmlNode el = GetElement(nd, elName);
			if (el != null) { // 見つけ出したかどうか

				return el.InnerText; // 見つけ出した要素の値を返す

			} else { // 見つからなかった

				// A missing element and an empty element both give string.Empty.
				return string.Empty; // Dummy文字列を返す

			}
		}
		/// <summary>
		/// 指定されたXmlNodeに、新たに属性を生成し属性名と値でラベルづけを行う
		/// </summary>
		/// <param name="nd">対象XmlNode</param>
		/// <param name="attName">属性名</param>
		/// <returns>生成したXmlAttribute</returns>
		public static XmlAttribute AddAttribute(XmlNode nd, string attName) {
			XmlAttribute att = GetAttribute(nd, attName);
			if (att == null) {
				// The name is lowered to match GetAttribute, which also lowers. For example, "ID"
				// is stored as "id".
				att = nd.OwnerDocument.CreateAttribute(attName.ToLower());
				nd.Attributes.Append(att);
			}
			return att;
		}
		/// <summary>
		/// 指定されたXmlNodeに、新たに属性を生成し属性名と値でラベルづけを行う
		/// </summary>
		/// <param name="nd">対象XmlNode</param>
		/// <param name="attName">属性名</param>
		/// <param name="value">属性値</param>
		public static void AddAttributeValue(XmlNode nd, string attName, string value) {
			XmlAttribute att = AddAttribute(nd, attName);
			att.Value = value;
		}
		/// <summary>
		/// 指定されたXmlNodeが持つ、属性を属性名から見つけ出し
		/// 見つけ出した属性を取得する
		/// </summary>
		/// <param name="nd">対象XmlNode</param>
		/// <param name="attName">属性名</param>
		/// <returns>見つけ出したXmlAttribute</returns>
		public static XmlAttribute GetAttribute(XmlNode nd, string attName) {
			XmlAttribute rtnAtt = null;
			if (nd == null) {
				return null;
			}

			try {
				// The indexer gives null when the attribute is absent. A node without attributes
				// throws, and the catch turns that into null.
				rtnAtt = nd.Attributes[attName.ToLower()];
			} catch {
				// 見つからなかった
			}

			return rtnAtt;
		}
		/// <summary>
		/// 指定されたXmlNodeが持つ、属性を属性名から見つけ出し
		/// 見つけ出した属性の値を取得する
		/// </summary>
		/// <param name="nd">対象XmlNode</param>
		/// <param name="attName">属性名</param>
		/// <returns>見つけ出したXmlAttributeのValue</returns>
		public static string GetAttributeValue(XmlNode nd, string attName) {
			XmlAttribute att = GetAttribute(nd, attName);
			if (att != null) {
				return att.Value;

			} else {

				// A missing attribute and an empty one both give string.Empty.
				return string.Empty;

			}
		}

		/// <summary>
		/// Xml文書からEntity生成する
		/// </summary>
		/// <typeparam name="T">Entityオブジェクト型</typeparam>
		/// <param name="filename">ファイル名</param>
		/// <param name="xpath">XPath文字列</param>
		/// <returns>Entityオブジェクト</returns>
		public static T EntityFromXmlFile<T>(string filename, string xpath) where T : class, IXmlConvert, new() {

			XmlDocument xmlDoc;
			// LoadDocument returns null when the file is missing or does not parse, and so does
			// this method.
			xmlDoc = LoadDocument(filename);
			if (xmlDoc == null) return null;

			XmlNode nd = xmlDoc.SelectSingleNode(xpath);
			// If the XPath matches nothing, the root element is passed to FromXml.
			if (nd == null) nd = xmlDoc.DocumentElement;

			T t = new T();
			t.FromXml(nd);

			return t;
		}

		/// <summary>
		/// Entityからファイルに保存する
		/// </summary>
		/// <typeparam name="T">Entity型</typeparam>
		/// <param name="filename">ファイル名</param>
		/// <param name="xpath">XPath文字列</param>
		/// <param name="entity">Entityオブジェクト</param>
		/// <returns>結果 true:成功/false:失敗</returns>
		public static bool EntityToXmlFile<T>(string filename, string xpath, T entity) where T : IXmlConvert {

			if (!FileUtility.ProveFileAccess(filename)) {
				// アクセス不可
				return false;
			}
			if (StringUtility.IsBlank(xpath)) {
				// xpathがない
				return false;
			}
			if (entity == null) {
				return false;
			}

			// Xmldocumentを生成
			XmlDocument xmlDoc = CreateDocument();
			XmlNode layer = xmlDoc;

			// xpath成形
			if (xpath.Contains('/')) {
				string[] xps = xpath.Split('/');
				foreach (string xp in xps) {
					if (!StringUtility.IsBlank(xp)) {
						layer = AddElement(layer, xp);
					}
				}

			} else {
				layer = AddElement(xmlDoc, xpath);

			}

			entity.ToXml(layer);

			// The file is overwritten with only this document. Earlier content is not merged.
			xmlDoc.Save(filename);

			return true;
		}

		/// <summary>
		/// ファイルからXMLデータを読み込む
		/// </summary>
		/// <param name="fileName">Xmlファイル名</param>
		/// <returns>XmlDocumentのインスタンス</returns>
		public static XmlDocument LoadDocument(string fileName) {
			// ファイルのアクセスを検証
			if (!FileUtility.FileExists(fileName)) {
				return null;
			}

			// ファイルをロードする
			XmlDocument doc = null;
			try {
				doc = new XmlDocument();
				// With no resolver, external DTDs and entities are not fetched.
				doc.XmlResolver = null;
				doc.Load(fileName);
			} catch {
				// Parse and IO errors give null, the same result as a missing file.
				return null;
			}
			return doc;
		}

		/// <summary>
		/// 指定された場所にXMLファイルを保存
		/// </summary>
		/// <param name="fileName">Xmlファイル名</param>
		/// <param name="doc">XmlDocumentのインスタンス</param>
		/// <returns>成功したらtrue失敗したらfalse</returns>
		public static bool SaveDocument(string fileName, XmlDocument doc) {
			if (doc == null) {
				// ドキュメントがない
				return false;
			}
			// ファイルのアクセスを検証
			if (!FileUtility.ProveFileAccess(fileName)) {
				return false;
			}

			// ファイルに保存する
			try {
				doc.Save(fileName);
			} catch {
				return false;
			}
			return true;
		}
	}
}
