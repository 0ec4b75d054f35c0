/*
 * Wraps an XmlDocument together with the path it was loaded from, so Save writes back to that same
 * file.
 */
using System;
using System.Text;
using System.Xml;
using TalbeRel;
using TalbeRel.IO;
using System.IO;
using System.Linq;

namespace TalbeRel.Xml {
	#region LXDomDocument

	/// <summary>
	/// XmlDocumentのラッパー
	/// </summary>
	public class LXDomDocument {

		private XmlDocument _xdoc;
		/// <summary>
		/// ドキュメント
		/// </summary>
		public XmlDocument Document { get { return _xdoc; } }

		protected virtual XmlDocument CreateNewInstance() {
			var xmlDoc = new XmlDocument();
			xmlDoc.PreserveWhitespace = true;
			return xmlDoc;
		}

		/// <summary>
		/// Load from file
		/// </summary>
		public virtual void Load(string fileName) {
			var xmlDoc = CreateNewInstance();
			// With XmlResolver set to null, external DTDs and entities are not fetched during
			// loading.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(fileName);
			_xdoc = xmlDoc;
			FilePath = fileName;
		}

		/// <summary>
		/// 登録ファイルパス
		/// </summary>
		public string FilePath { get; set; }

		/// <summary>
		/// ファイル名
		/// </summary>
		public string FileName {
			get {
				return Path.GetFileName(FilePath);
			}
		}

		/// <summary>
		/// 登録ファイルパスに保存する
		/// </summary>
		public virtual void Save() {
			if (string.IsNullOrEmpty(FilePath)) {
				throw new Exception("ファイル名が設定されていません");
			}
            Document.Save(FilePath);
            // The file is written again here through an XmlTextWriter, so its final bytes are
            // UTF-8 without a byte order mark.
            using (XmlTextWriter writer = new XmlTextWriter(FilePath, new UTF8Encoding(false))) {
                Document.Save(writer);
            }

		}
	}
	#endregion

}
