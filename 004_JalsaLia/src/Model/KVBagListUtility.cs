/*
 * Turns G2 text, read from a Shift-JIS file or passed in as a string, into a KVBagList with one
 * KVBag for each non-blank line. The parsing of each line is handed to KVBagUtility.FromG2String,
 * so both classes share the same key=value syntax.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using TalbeRel;

namespace JalsaLia.Model
{
    /// <summary>
    /// KVBagListの肝要部分を実装するクラス
    /// </summary>
    [ComVisible(false)]
    public class KVBagListUtility
    {
        /// <summary>
        /// G2ファイルからKVBagListを掘り出します
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static KVBagList FromG2File(string fileName)
        {
            // A missing file returns null rather than an empty list, so callers can tell "no file"
            // apart from "file with no entries".
            if (System.IO.File.Exists(fileName) == false)
            {
                return null;
            }

            string source = string.Empty;

            // ファイルを読み込んで、文字列をベタ吐きする
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift-JIS");
            using (System.IO.TextReader tr = new System.IO.StreamReader(fileName, enc))
            {
                source = tr.ReadToEnd();
            }

            return FromG2String(source);


        }

        /// <summary>
        /// G2文字列からKVBagListを掘り出します
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static KVBagList FromG2String(string source)
        {
            // Splitting on '\n' alone leaves a trailing '\r' on CRLF lines; the line parser treats
            // '\r' as a pair separator, so it never reaches a value.
            string[] strArray = source.Split(new char[] {'\n'});

            KVBagList resultSet = new KVBagList();

            foreach (string s in strArray)
            {
                KVBag kvb = KVBagUtility.FromG2String(s);
                // FromG2String returns null for a blank line, so empty lines add no element to the
                // list.
                if (kvb != null)
                {
                    resultSet.Add(kvb);
                }
            }
            return resultSet;
        }
    }
}
