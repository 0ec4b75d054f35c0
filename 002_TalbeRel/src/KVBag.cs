/*
 * Holds an ordered list of string key/value pairs with case-insensitive keys and saves or loads it
 * either as an escaped text file of lines or as XML. Every lookup goes through ContainsKeyAt, a
 * linear scan that returns the first case-insensitive match. Every insert or update goes through
 * SetValue or InsertKVAt, which keep at most one entry per key. The text format writes one escaped
 * key=value line per entry in list order; the XML format writes a KVBag element holding KeyValue
 * elements, each with a Key attribute and the value as inner text. The IDictionary members map
 * onto the same list operations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using TalbeRel.IO;
using TalbeRel.Xml;

namespace TalbeRel
{
    /// <summary>
    /// キー＆バリュー要素を扱う袋。
    /// XMLファイルに保存されるときは以下のフォーマットになる。
    /// KVBag/KeyValue　Attribute key="Key"
    /// InnerText = "Value"
    /// 取得された時は最初に見つけた値を返す。
    /// </summary>
    public class KVBag : IKVBag, IDictionary<string, string>, IXmlConvert, ICloneable
    {
        // key/value, keyは大文字・小文字を識別しない
        private List<KeyValuePair<string, string>> _kvb;

        /// <summary>
        /// A line feed is stored as "$(cr)", a carriage return as "$(r)", "=" as "$(eq)" and ";" as
        /// "$(sc)", so "a=b" in a key becomes "a$(eq)b", the first "=" in a line always splits key
        /// from value, and no written line starts with the comment mark ";".
        /// </summary>
        private static Dictionary<string, string> _kvbEscChars = new Dictionary<string, string>()
        {
            { "\n", "$(cr)"}, 
            { "\r", "$(r)"}, 
            { "\t", "$(tab)"}, 
            { "=", "$(eq)"}, 
            { "\"", "$(dq)"},
            { ";", "$(sc)"}
        };

        /// <summary>
        /// KVB形式ファイルへ保存する。
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="kvb">キーバリュー情報</param>
        /// <returns></returns>
        public static bool SaveTextFile(string fileName, IKVBag kvb)
        {
            // Returns false without writing for a null bag, or when FileUtility.ProveFileAccess
            // rejects the path.
            if (kvb == null)
            {
                return false;
            }

            // ファイルアクセス権をチェックを行う
            if (!FileUtility.ProveFileAccess(fileName))
            {
                return false;
            }

            // ファイルへ書き込み		
            using (StreamWriter sw = new StreamWriter(fileName, false, FileUtility.FileEncoding))
            {
                // Keys are written in insertion order, one line each.
                foreach (string key in kvb.Keys)
                {
                    // エスケープ文字をエスケープして書きだす
                    string line = StringUtility.Escape(key, _kvbEscChars)
                        + "=" + StringUtility.Escape(kvb[key], _kvbEscChars);
                    // Keys and values pass through the escape table so each entry stays on one
                    // line; the file is overwritten rather than appended to, and written in
                    // FileUtility.FileEncoding.
                    sw.WriteLine(line);
                }
            }

            return true;
        }

        /// <summary>
        /// KVB形式ファイルから読み取りを行う。
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>キーバリュー情報 エラーならnull</returns>
        public static KVBag LoadTextFile(string fileName)
        {
            // A missing file gives null, while a file that exists but is empty gives an empty bag.
            if (!FileUtility.FileExists(fileName))
            {
                return null;
            }

            // Lines are added through Add, which calls SetValue, so "A=2" after "a=1" replaces the
            // earlier entry in place, leaving one entry with key "A" and value "2" at the first
            // line's position.
            KVBag kvb = new KVBag();

            using (StreamReader sr = new StreamReader(fileName, FileUtility.FileEncoding))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    // Blank lines, lines starting with ';' and lines without '=' are all skipped
                    // without error.
                    if (StringUtility.IsBlank(line)) continue;

                    if (line[0] == ';') continue;   //KeyValuePairの隊列ではない行だった場合無視する
                    if (!line.Contains("=")) continue; //KeyValuePairの隊列ではない行だった場合無視する

                    // 最初のイコール演算子の前後をそれぞれキー名と値に割り当てる。
                    string key = StringUtility.LeftBefore(line, "=");
                    string value = StringUtility.RightAfter(line, "=");

                    // エスケープを戻す
                    kvb.Add(StringUtility.UnEscape(key, _kvbEscChars),
                        StringUtility.UnEscape(value, _kvbEscChars));
                }
            }

            return kvb;
        }

        /// <summary>
        /// XML形式ファイルへ、キーバリュー情報を保存する。
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <param name="kvb">キーバリュー情報</param>
        /// <returns></returns>
        public static bool SaveXmlFile(string fileName, IKVBag kvb)
        {
            // Same guards as SaveTextFile; an error from XmlDocument.Save propagates rather than
            // becoming false.
            if (kvb == null)
            {
                return false;
            }

            // ファイルアクセス権をチェックを行う
            if (!FileUtility.ProveFileAccess(fileName))
            {
                return false;
            }

            ////キーバリューバックを直列化しXmlDocumentに格納する。
            XmlDocument doc = ToXmlDocument(kvb);

            // XML出力
            doc.Save(fileName);

            return true;
        }

        /// <summary>
        /// XML形式ファイルから、キーバリュー情報を取得する。
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>キーバリュー情報 エラーならnull</returns>
        public static KVBag LoadXmlFile(string filename)
        {
            // Null for a missing file and also for any load or parse failure, which the catch
            // swallows.
            if (!FileUtility.FileExists(filename))
            {
                return null;
            }

            KVBag kvb = null;

            try
            {
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops the parser from fetching external DTDs or entities
                // the file refers to.
                doc.XmlResolver = null;
                doc.Load(filename);
                kvb = FromXmlDocument(doc);
            }
            catch
            {
            }

            return kvb;
        }

        /// <summary>
        /// XML形式ストリームから、キーバリュー情報を取得する。
        /// </summary>
        /// <param name="sr">Xmlストリーム</param>
        /// <returns>キーバリュー情報 エラーならnull</returns>
        public static KVBag LoadXmlStream(Stream sr)
        {
            // Same rule as LoadXmlFile, null on any failure; the stream is not closed here.
            KVBag kvb = null;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(sr);
                kvb = FromXmlDocument(doc);
            }
            catch
            {
                ;
            }

            return kvb;
        }

        /// <summary>
        /// キーバリュー情報からXmlDocumentを作成する。
        /// </summary>
        /// <param name="kvb">キーバリュー情報</param>
        public static XmlDocument ToXmlDocument(IKVBag kvb)
        {
            // Any IKVBag that enumerates as pairs works, and its entries are written in
            // enumeration order.
            if (kvb == null) throw new ArgumentNullException("IKVBag kvb");

            // 外枠ノード名決めてDocumentの初期化
            XmlDocument doc = XmlCvtUtility.CreateDocument();

            // Documnet>DocumentElement
            XmlNode root = doc.AppendChild(doc.CreateElement("KVBag"));

            XmlNode nd;

            foreach (var kv in kvb)
            {
                // KeyValue追加
                nd = XmlCvtUtility.AddElement(root, "KeyValue");
                XmlCvtUtility.AddAttributeValue(nd, "Key", kv.Key); // ノードの属性情報
                // Text set through InnerText is escaped by the XML writer, so the text-file escape
                // table is not used here.
                nd.InnerText = kv.Value;
            }
            return doc;
        }

        /// <summary>
        /// XmlDocumentからKVBagを作成する。
        /// </summary>
        /// <param name="doc">キーバリュー情報</param>
        public static KVBag FromXmlDocument(XmlDocument doc)
        {
            if (doc == null) throw new ArgumentNullException("XmlDocumnet doc");

            KVBag kvb = new KVBag();

            XmlNode root = doc.DocumentElement;
            // A document without a root element yields an empty bag rather than an error.
            if (root != null)
            {
                // The root itself is passed, so its KeyValue children become the entries.
                kvb.FromXml(root);
            }
            return kvb;
        }

        #region IXmlConvert メンバ

        /// <summary>
        /// XMLノードに当キーバリュー集合を格納する。
        /// </summary>
        /// <param name="nd">格納先XMLノード</param>
        public void ToXml(XmlNode nd)
        {
            // Adds a new KVBag element under nd instead of filling nd itself, so to read it back,
            // FromXml must be given that KVBag child, not nd.
            if (nd == null) throw new ArgumentNullException("XmlNode nd");

            // KVBag
            XmlNode root = XmlCvtUtility.AddElement(nd, "KVBag");

            XmlNode kvNode;

            foreach (var kv in this)
            {
                kvNode = XmlCvtUtility.AddElement(root, "KeyValue");
                XmlCvtUtility.AddAttributeValue(kvNode, "Key", kv.Key); // ノードの属性情報
                kvNode.InnerText = kv.Value;
            }
        }

        /// <summary>
        /// XMLノードからキーバリュー情報を取得する。
        /// </summary>
        /// <param name="nd">XMLノード</param>
        public void FromXml(XmlNode nd)
        {
            if (nd == null) throw new ArgumentNullException("XmlNode nd");

            // Clears first, so afterwards the bag holds only what nd contains.
            Clear();

            foreach (XmlNode cnd in nd.ChildNodes)
            {
                // Every non-comment child counts as an entry whatever its element name; the key
                // comes from its Key attribute through XmlCvtUtility, and repeated keys collapse
                // into one entry through SetValue.
                if (cnd.NodeType != XmlNodeType.Comment)
                {
                    // Keyを取り出して
                    string key = XmlCvtUtility.GetAttributeValue(cnd, "Key");
                    SetValue(key, cnd.InnerText);
                }
            }
        }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public KVBag()
        {
            initKVBag();
        }

        /// <summary>
        /// コンストラクタ(文字列からの復元)
        /// </summary>
        /// <param name="kvbString">ToXmlDocument.OuterXmlにより生成した文字列</param>
        public KVBag(string kvbString)
        {
            initKVBag();
            // A string that does not parse leaves the bag empty, because the false result from
            // FromString is not checked.
            FromString(kvbString);
        }

        private void initKVBag()
        {
            // The capacity of 32 only presizes the list, which grows past it as needed.
            _kvb = new List<KeyValuePair<string, string>>(32);
        }

        #region IKVBag メンバ

        /// <summary>
        /// インデックスによるアクセス
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>値</returns>
        public string this[int index]
        {
            get
            {
                string value;
                // An out-of-range index gives null rather than throwing.
                GetValueAt(index, out value);
                return value;
            }
            set
            {
                // An out-of-range index is ignored without any signal, because the bool result is
                // dropped.
                SetValueAt(index, value);
            }
        }

        /// <summary>
        /// キーに対する値を設定する
        /// 登録済みのキーの場合は値を置き換え、未登録のキーの場合は末尾に追加する。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        /// <returns>成否を返す</returns>
        public bool SetValue(string key, string value)
        {
            // キーに対する値を設定する
            KeyValuePair<string, string> newKV
                = new KeyValuePair<string, string>(key ?? string.Empty, value ?? string.Empty);
            // A null key is stored and matched as the empty string; a replacement also replaces
            // the key's spelling, so setting "KEY" over "key" stores "KEY".
            int index = ContainsKeyAt(key);
            if (index >= 0)
            {
                // 登録されていたら置き換える
                _kvb[index] = newKV;
            }
            else
            {
                // 登録されていなかったら後ろに追加する
                _kvb.Add(newKV);
            }

            return true;
        }

        /// <summary>
        /// キーから値を取得する。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        /// <returns>成否を返す</returns>
        public bool GetValue(string key, out string value)
        {
            // A missing key gives false with a null value.
            int index = ContainsKeyAt(key);
            if (index >= 0)
            {
                value = _kvb[index].Value;
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// 指定インデックスへ値を設定する
        /// 指定インデックスがオーバーフローしている場合は設定できない。
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="value">値</param>
        /// <returns></returns>
        public bool SetValueAt(int index, string value)
        {
            if (0 <= index && index < this._kvb.Count)
            {
                // Only the value changes, while the key and position stay; a null value is stored
                // as an empty string.
                _kvb[index] = new KeyValuePair<string, string>(_kvb[index].Key, value ?? string.Empty);

                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定インデックスへキー値を指定する
        /// 同じキーが存在する場合は失敗し偽を返す。
        /// 指定されたインデックスが存在しない場合は末尾に追加する。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        /// <returns></returns>
        public bool InsertKVAt(int index, string key, string value)
        {
            // Fails when the key already exists, matched case-insensitively, instead of replacing
            // it as SetValue does.
            if (ContainsKeyAt(key) >= 0)
            {
                return false;
            }

            KeyValuePair<string, string> newKV
                = new KeyValuePair<string, string>(key ?? string.Empty, value ?? string.Empty);

            // 指定キーが存在せず、indexが越えている場合は、末尾に追加する
            if (index >= this._kvb.Count)
            {
                _kvb.Add(newKV);
            }
            else
            {
                // A negative index inserts at the front and an index at or past Count appends, so
                // -5 on a three-entry bag inserts at 0 and 7 appends at position 3.
                _kvb.Insert(index < 0 ? 0 : index, newKV);
            }

            return true;
        }

        /// <summary>
        /// 内包するインデックスのキー名を取り出す
        /// </summary>
        /// <param name="index">指定インデックス</param>
        /// <param name="key">キー(out引数)</param>
        public bool GetKeyAt(int index, out string key)
        {
            if (0 <= index && index < _kvb.Count)
            {
                key = _kvb[index].Key;
                return true;
            }

            key = null;
            return false;
        }

        /// <summary>
        /// 内包するインデックスの値を取り出す
        /// </summary>
        /// <param name="index">指定インデックス</param>
        /// <param name="value">値 out引数</param>
        public bool GetValueAt(int index, out string value)
        {
            if (0 <= index && index < _kvb.Count)
            {
                value = _kvb[index].Value;
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// キー名が登録されているインデックスを取得する
        /// </summary>
        /// <param name="key">キー名</param>
        /// <returns>キーのインデックス、見つからない場合は-1を返す</returns>
        public int ContainsKeyAt(string key)
        {
            if (key == null)
            {
                key = string.Empty;
            }

            for (int i = 0; i < this._kvb.Count; i++)
            {
                // Ordinal case-insensitive comparison makes "Key" and "KEY" the same key; the scan
                // is linear, so each lookup takes time proportional to Count.
                if (string.Equals(_kvb[i].Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 指定インデックスを削除する
        /// </summary>
        /// <param name="index">削除するインデックス</param>
        /// <returns>成否を返す</returns>
        public bool RemoveAt(int index)
        {
            if (0 <= index && index < _kvb.Count)
            {
                _kvb.RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a new bag with its own list holding the same pairs; since keys and values are
        /// strings, later changes to either bag do not show in the other.
        /// </summary>
        public IKVBag CloneKVBag()
        {
            KVBag kvb = new KVBag();

            for (int i = 0; i < this._kvb.Count; i++)
            {
                kvb._kvb.Add(_kvb[i]);
            }

            return kvb;
        }

        /// <summary>
        /// 指定オブジェクトのキー値を当オブジェクトに設定する。
        /// 当オブジェクトにキー値がない場合は新規に追加する。
        /// </summary>
        public bool AddFrom(IKVBag SrcKVB)
        {
            // Existing keys are overwritten and new ones appended; the result is always true.
            foreach (KeyValuePair<string, string> kv in SrcKVB)
            {
                SetValue(kv.Key, kv.Value);
            }
            return true;
        }


        /// <summary>
        /// XML表記で内容を取得する。
        /// </summary>
        /// <returns>XML表記文字列</returns>
        public override string ToString()
        {
            // Produces the same XML shape that FromString and the string constructor read back.
            return KVBag.ToXmlDocument(this).OuterXml;
        }

        /// <summary>
        /// XML表記から内容を復元する
        /// </summary>
        /// <param name="kvbString">Xml表記文字列</param>
        /// <returns></returns>
        public bool FromString(string kvbString)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(kvbString);
                // The string is parsed into a separate bag before Clear, so a parse failure
                // returns false and leaves the current contents unchanged.
                KVBag kvb = FromXmlDocument(doc);
                Clear();
                AddFrom(kvb);
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion

        #region IDictionary<string,string> メンバ

        public void Add(string key, string value)
        {
            // Unlike Dictionary.Add, an existing key is replaced instead of raising an exception.
            SetValue(key, value);
        }

        public bool ContainsKey(string key)
        {
            return ContainsKeyAt(key) >= 0;
        }

        public ICollection<string> Keys
        {
            get {
                // Returns a new list copied from the entries, so later changes to the bag do not
                // appear in it, and changes made to it do not reach the bag.
                List<string> keys = new List<string>(this.Count);
                for (int i = 0; i < _kvb.Count; i++)
                {
                    keys.Add(_kvb[i].Key);
                }
                return keys;
            }
        }

        public bool Remove(string key)
        {
            // A missing key gives index -1, which RemoveAt turns into false.
            return RemoveAt(ContainsKeyAt(key));
        }

        public bool TryGetValue(string key, out string value)
        {
            return GetValue(key, out value);
        }

        public ICollection<string> Values
        {
            get {
                List<string> values = new List<string>(this.Count);
                for (int i = 0; i < _kvb.Count; i++)
                {
                    values.Add(_kvb[i].Value);
                }
                return values;
            }
        }

        /// <summary>
        /// キーによるアクセス（IDictionary<string,string>メンバ）
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string this[string key]
        {
            // A missing key gives null instead of throwing KeyNotFoundException.
            get { string value; GetValue(key, out value); return value; }

            set { SetValue(key, value); }
        }

        #endregion

        #region ICollection<KeyValuePair<string,string>> メンバ

        public void Add(KeyValuePair<string, string> item)
        {
            SetValue(item.Key, item.Value);
        }

        public void Clear()
        {
            _kvb.Clear();
        }

        /// <summary>
        /// キー・値ともに一致するか
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(KeyValuePair<string, string> item)
        {
            int ind = ContainsKeyAt(item.Key);
            if (ind >= 0)
            {
                // Values are compared ordinally and case-sensitively, unlike keys, and a null item
                // value matches an empty stored value.
                return string.Equals(this[ind], item.Value ?? string.Empty, StringComparison.Ordinal);
            }
            return false;
        }

        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            // Copies the pairs in list order; List.CopyTo throws when the array lacks room from
            // arrayIndex onward.
            _kvb.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// 要素数
        /// </summary>
        public int Count
        {
            get { return _kvb.Count; }
        }

        /// <summary>
        /// 常に偽を返す（IDictionary<string,string>メンバ）
        /// </summary>
        public bool IsReadOnly
        {
            // Every mutating member works, so the bag is never read-only.
            get { return false; }
        }

        /// <summary>
        /// keyとvalueと両方とも一致する時
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(KeyValuePair<string, string> item)
        {
            int ind = ContainsKeyAt(item.Key);
            if (ind >= 0)
            {
                if (string.Equals(this[ind], item.Value ?? string.Empty, StringComparison.Ordinal))
                {
                    // An entry is removed only when its key matches case-insensitively and its
                    // value matches exactly.
                    _kvb.RemoveAt(ind);
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region IEnumerable<KeyValuePair<string,string>> メンバ

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            // Enumerates the live list, so changing the bag during a foreach makes the enumerator
            // throw on its next step.
            return _kvb.GetEnumerator();
        }

        #endregion

        #region IEnumerable メンバ

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _kvb.GetEnumerator();
        }

        #endregion

        #region ICloneable メンバ

        /// <summary>
        /// 複製（新規インスタンスを返す）
        /// 具体的にはCloneKVBagを行う
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return CloneKVBag();
        }

        #endregion
        #region IKVBag メンバ

        /// <summary>
        /// 当オブジェクトと指定オブジェクトの値が一致するかを判定する。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool IsSame(IKVBag other)
        {
            if (other == null) return false;

            // Requires equal counts, and every key of this bag must be found in other with an
            // equal value; keys are looked up through other's own ContainsKey and indexer, and
            // values are compared ordinally with !=.
            if (this.Count != other.Count)
            {
                return false;
            }

            foreach (KeyValuePair<string, string> kv in this)
            {
                if (!other.ContainsKey(kv.Key))
                {
                    return false;
                }
                else
                {
                    if (kv.Value != other[kv.Key])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 指定ディクショナリオブジェクトから
        /// 当オブジェクトへ値をコピーする。
        /// </summary>
        /// <param name="other">キー値情報</param>
        public void CopyFrom(IKVBag other)
        {
            if (other == null) throw new ArgumentNullException("IKVBag other");

            foreach (KeyValuePair<string, string> kv in other)
            {
                // Unlike FromXml, entries already here that are absent from other are kept.
                SetValue(kv.Key, kv.Value);
            }
        }

        #endregion
    }
}
