/*
 * Handles variable references written as 【name】 in document text, with an optional [style] part
 * and parent・child paths. It tests for such references and wraps, strips and replaces them, and it
 * collects the names found in a string. It also finds matching XML elements by an xName attribute
 * path or, when that finds nothing, by an xDomain attribute. Most methods catch exceptions and
 * report failure with false or by returning the input unchanged, instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TalbeRel;
using System.Runtime.InteropServices;

namespace JalsaLia.Model.Style
{
    /// <summary>
    /// HensuuUtility
    /// 変数操作クラス
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(false)]
    public class HensuuUtility
    {
        /// <summary>
        /// 変数表記（開始タグ）
        /// </summary>
        private const string DELIMITER_L = "【";

        /// <summary>
        /// 変数表記（修了タグ）
        /// </summary>
        private const string DELIMITER_R = "】";

        /// <summary>
        /// スタイル表記（開始タグ）
        /// </summary>
        private const string STYLE_L = "[";

        /// <summary>
        /// スタイル表記（修了タグ）
        /// </summary>
        private const string STYLE_R = "]";

        /// <summary>
        /// 親子表現の区切り子
        /// </summary>
        private const string SPLITTER = "・";

        /// <summary>
        /// ドキュメントから該当の変数ノードを取得
        /// </summary>
        /// <param name="hensuu"></param>
        /// <param name="document"></param>
        /// <returns></returns>
        public static IList<XmlNode> EnumNode(string hensuu, XmlDocument document)
        {
            // A null document returns null rather than an empty list.
            if (document == null)
            {
                return null;
            }

            // The search starts at the root element.
            return EnumNode(hensuu, document.DocumentElement);
        }

        /// <summary>
        /// ノードから該当の変数ノードを取得
        /// </summary>
        /// <param name="hensuu"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IList<XmlNode> EnumNode(string hensuu, XmlNode source)
        {
            if (source == null)
            {
                return null;
            }

            // まずは名称検索
            IList<XmlNode> nodes = enumNodeByName(hensuu, source);
            // Name search comes first; the xDomain search runs only when it finds nothing, so any
            // name match takes priority over domain matches.
            if (nodes == null || nodes.Count == 0)
            {
                // 変数一覧を走査して、該当の変数Indexを取得
                nodes = enumNodeByDomain(hensuu, source);
            }

            return nodes;
        }

        /// <summary>
        /// XMLノードを名前で探す
        /// </summary>
        /// <param name="name"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        private static IList<XmlNode> enumNodeByName(string name, XmlNode source)
        {
            if (source == null)
            {
                return null;
            }

            List<XmlNode> result = new List<XmlNode>();

            string parent = string.Empty;
            string child = string.Empty;
            // Split takes off the first path segment, e.g. "A・B・C" gives parent "A" and child
            // "B・C".
            Split(name, ref parent, ref child);

            // The NodeType test comes first, so attributes are read only from elements. When an
            // element's xName equals the first segment and no path remains, that element is the
            // match.
            if (source.NodeType == XmlNodeType.Element && StringUtility.IsEqual(GetXmlAttributeValue(source, "xName"), parent))
            {
                if (StringUtility.IsBlank(child))
                {
                    // 親ノードが見つかった
                    result.Add(source);
                }
                else
                {
                    // 親ノードの子を検索
                    foreach (XmlNode node in source.ChildNodes)
                    {
                        // The rest of the path is searched in each child subtree, at any depth, so
                        // for "A・B" an element with xName "B" anywhere below the "A" element
                        // matches.
                        IList<XmlNode> children = enumNodeByName(child,node);
                        mergeNode(result, children);
                    }
                }
            }
            else
            {
                // 現在の親ノードを検索して
                // 合致した物を結果に積み上げる
                foreach (XmlNode node in source.ChildNodes)
                {
                    // A node that does not match passes the whole name on to its children, so the
                    // first segment can sit at any depth of the tree.
                    IList<XmlNode> children = enumNodeByName(name,node);
                    mergeNode(result, children);
                }
            }

            return result;
        }

        /// <summary>
        /// XMLノードをドメインで探す
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        private static IList<XmlNode> enumNodeByDomain(string domain, XmlNode source)
        {
            if (source == null)
            {
                return null;
            }

            // A blank domain returns null, which EnumNode passes on to its caller.
            if (StringUtility.IsBlank(domain))
            {
                return null;
            }

            List<XmlNode> result = new List<XmlNode>();

            // 変数名は、参照ドメイン名に依存
            if (source.NodeType == XmlNodeType.Element && StringUtility.IsEqual(GetXmlAttributeValue(source, "xDomain"), domain))
            {
                result.Add(source);
            }

            foreach (XmlNode node in source.ChildNodes)
            {
                IList<XmlNode> subNodes = enumNodeByDomain(domain, node);
                mergeNode(result, subNodes);
            }
            return result;
        }

        /// <summary>
        /// ノード結合
        /// </summary>
        /// <param name="target"></param>
        /// <param name="source"></param>
        private static void mergeNode(IList<XmlNode> target, IList<XmlNode> source)
        {
            // A null result from a branch adds nothing.
            if (source == null)
            {
                return;
            }
            try
            {
                if (target == null)
                {
                    target = new List<XmlNode>();
                }
                foreach (XmlNode nd in source)
                {
                    target.Add(nd);
                }
            }
            catch
            {
                // 処理なし
            }
        }

        /// <summary>
        /// 該当の属性名の値を取得
        /// </summary>
        /// <param name="nd"></param>
        /// <param name="attName"></param>
        /// <returns></returns>
        public static string GetXmlAttributeValue(XmlNode nd, string attName)
        {
            if (nd == null)
            {
                return string.Empty;
            }

            string result = string.Empty;

            // No matching attribute gives an empty string; if several names compare equal under
            // StringUtility.IsEqual, the last one wins.
            foreach (XmlAttribute att in nd.Attributes)
            {
                if (StringUtility.IsEqual(att.Name, attName))
                {
                    result = att.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// 判定
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool IsHensuu(string source)
        {
            try
            {
                // True when the text has a 【 before its first 】, anywhere in the text, e.g.
                // "前【名】後" is true. Only the first occurrences are compared, so "】a【b】" is false.
                if (string.IsNullOrEmpty(source))
                {
                    return false;
                }
                if (source.Contains(DELIMITER_L) == false)
                {
                    return false;
                }
                if (source.Contains(DELIMITER_R) == false)
                {
                    return false;
                }
                if (source.IndexOf(DELIMITER_L) > source.IndexOf(DELIMITER_R))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 変数表記を剥がす
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Strip(string source)
        {
            // Text that is not a reference comes back unchanged; otherwise StringUtility.DeQuote
            // removes the 【】 delimiters.
            if (IsHensuu(source) == false)
            {
                return source;
            }

            return StringUtility.DeQuote(source, DELIMITER_L, DELIMITER_R);

        }

        /// <summary>
        /// 変数表記にくるむ
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Encapsulate(string source)
        {
            // Null becomes empty, so null wraps to "【】".
            string result = string.IsNullOrEmpty(source) ? string.Empty : source;
            try
            {
                // すでに変数表記の場合はそのまま返す
                if (IsHensuu(source))
                {
                    // Text that already contains a reference is not wrapped again: "a【b】" stays
                    // "a【b】".
                    return source;
                }
                result = DELIMITER_L + result + DELIMITER_R;
            }
            catch
            {
                // 処理なし
            }
            return result;
        }

        /// <summary>
        /// 分析展開する
        /// </summary>
        /// <param name="body"></param>
        /// <param name="style"></param>
        /// <param name="source"></param>
        public static bool Analyze(string source, ref string body, ref string style)
        {
            bool result = true;

            // Example: "【日付[和暦]】" strips to "日付[和暦]". idx1 is 2 and idx2 is 5, so body is
            // Substring(0, 2) = "日付" and style is Substring(3, 2) = "和暦". Without brackets, body
            // is the whole text and style is empty.
            string src = IsHensuu(source) ? Strip(source) : source;

            string hBody = src;
            string hStyle = string.Empty;
            try
            {
                if (src.Contains(STYLE_L) && src.Contains(STYLE_R))
                {
                    int idx1 = src.IndexOf(STYLE_L);
                    int idx2 = src.IndexOf(STYLE_R);
                    hBody = src.Substring(0, idx1);
                    hStyle = src.Substring(idx1 + 1, idx2 - idx1 - 1);
                }
            }
            catch
            {
                // When "]" comes before "[", the negative Substring length throws; false is
                // returned with the style empty.
                result = false;
            }

            body = hBody;
            style = hStyle;

            return result;
        }

        /// <summary>
        /// 変数を値で置き換える
        /// </summary>
        /// <param name="source"></param>
        /// <param name="hensuu"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Evaluate(string source, string hensuu, string value)
        {
            string result = source;

            try
            {
                //官署名【庁名】の所属する公証人役場    → 官署名の所属する公証人役場
                result = source.Replace(HensuuUtility.Encapsulate(hensuu), value);
            }
            catch
            {
                // 処理なし
            }

            return result;
        }


        /// <summary>
        /// 変数を収集する
        /// </summary>
        /// <param name="source"></param>
        /// <param name="resultSet"></param>
        /// <returns></returns>
        public static bool Pickup(string source, IKVBag resultSet)
        {
            if (resultSet == null)
            {
                return false;
            }
            bool result = true;
            try
            {
                string src = source;
                // Each pass takes the name that Strip yields, removes every 【name】 occurrence from
                // src, and records the name; the loop ends when no reference is left. E.g.
                // "【a】と【a】" records a once and leaves "と".
                while (true)
                {
                    // 変数を収集
                    if (IsHensuu(src) == false)
                    {
                        break;
                    }
                    string hensuu = HensuuUtility.Strip(src);
                    src = HensuuUtility.Evaluate(src, HensuuUtility.Encapsulate(hensuu), string.Empty);
                    // The ContainsKey check keeps a name already in the bag from being added
                    // again; new names get empty values for the caller to fill.
                    if (resultSet.ContainsKey(hensuu) == false)
                    {
                        resultSet.Add(hensuu, string.Empty);
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 親子関係を分析する
        /// </summary>
        /// <param name="source"></param>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        /// <returns></returns>
        public static bool Split(string source, ref string parent, ref string child)
        {
            // Without "・", parent is the whole source and child is empty; a null source makes
            // Contains throw, so false is returned and parent stays null.
            parent = source;
            child = string.Empty;
            bool result = true;
            try
            {
                if (source.Contains(SPLITTER))
                {
                    int i = source.IndexOf(SPLITTER);
                    parent = source.Substring(0, i);
                    // Because the splitter is one character, i + 1 skips it and the length is all
                    // the remaining text: "A・B・C" gives child "B・C".
                    child = source.Substring(i + 1, source.Length - i - SPLITTER.Length);
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 親子関係を逆走して分析する
        /// </summary>
        /// <param name="source"></param>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        /// <returns></returns>
        public static bool SplitRev(string source, out string parent, out string child)
        {
            // The defaults are the reverse of Split's: with no "・", parent is empty and child is
            // the whole source.
            parent = string.Empty;
            child = source;
            bool result = true;
            try
            {
                if (source.Contains(SPLITTER))
                {
                    // 最後に出てくるものから分析する
                    int i = source.LastIndexOf(SPLITTER);
                    // Splits at the last "・": "A・B・C" gives parent "A・B" and child "C".
                    parent = source.Substring(0, i);
                    child = source.Substring(i + 1, source.Length - i - SPLITTER.Length);
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Atomic変数（展開可否）
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static bool IsAtomicHensuu(string source)
        {

            // True only for text that contains a reference and also a "・", e.g. "【A・B】" is true
            // and "【A】" is false.
            if (IsHensuu(source) == false)
            {
                return false;
            }
            if (source.Contains(SPLITTER) == false)
            {
                return false;
            }
            return true;
        }

    }
}
