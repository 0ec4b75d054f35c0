/*
 * Reads and writes KVBag key/value collections in two formats. The first is Windows INI sections,
 * through the kernel32 profile functions. The second is G2 text, where key=value pairs are
 * separated by whitespace and a value may be double-quoted. ToIniFile deletes the target section
 * before writing every entry, and FromIniFile reads that section back into a new bag. FromG2File
 * decodes a Shift-JIS file and passes the text to FromG2String, which parses it and then decodes
 * each value through UnEscape before returning it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;  // 正規表現
using System.IO;                       // ファイルの読み書き
using System.Runtime.InteropServices;
using TalbeRel;

namespace JalsaLia.Model
{
    /// <summary>
    /// KVBagで肝要な部分を実装するクラス
    /// …もっとも、ユーティリティクラスだな
    /// </summary>
    [ComVisible(false)]
    public class KVBagUtility
    {
        /// <summary>
        /// INIファイルから項目を取得する
        /// </summary>
        /// <param name="lpAppName"></param>
        /// <param name="lpszReturnBuffer"></param>
        /// <param name="nSize"></param>
        /// <param name="lpFileName"></param>
        /// <returns></returns>
        [DllImport("KERNEL32.DLL")]
        private static extern uint GetPrivateProfileSection(
        string lpAppName,
        byte[] lpszReturnBuffer,
        int nSize,
        string lpFileName);

        /// <summary>
        /// When called with a null key, this API deletes the whole section; ToIniFile relies on
        /// that to clear old entries.
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        private static extern uint WritePrivateProfileString(
        string lpAppName, string lpKeyName, string lpString, string lpFileName);


        /// <summary>
        /// KVBagをINIファイルに出力します
        /// </summary>
        /// <param name="kvb">出力するKVBag</param>
        /// <param name="fileName">出力先ファイル</param>
        /// <param name="section">出力対象節</param>
        /// <returns></returns>
        public static bool ToIniFile(string fileName, string section, IKVBag kvb)
        {
            // Every failure, including a null bag, ends in a false return, so no exception leaves
            // this method.
            try
            {
                if (kvb == null)
                {
                    // Thrown only so the outer catch turns it into false.
                    throw new ArgumentNullException();
                }

                // A bare file name has an empty directory part and creates nothing; only a
                // directory that is named but missing is created, e.g. "out\a.ini" creates "out".
                if (string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(fileName)) == false && System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fileName)) == false)
                {
                    // 通らなかった時はディレクトリ自体作成する
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));
                }
                
                

                // 一度、そのセクションを消す
                try
                {
                    // A null key and value remove the section, so keys that are no longer in kvb
                    // do not survive from an earlier write; an exception here is swallowed so
                    // writing still goes ahead.
                    WritePrivateProfileString(section, null, null, fileName);
                }
                catch
                {
                    // 処理なし
                }

                // An empty bag leaves the section deleted and writes nothing.
                if (kvb.Count > 0)
                {
                    // 通常書き込み
                    foreach (KeyValuePair<string, string> entry in kvb)
                    {
                        // Each pair becomes one key in the section; the API's return value is not
                        // checked, so only an exception makes the method return false.
                        WritePrivateProfileString(section, entry.Key, entry.Value, fileName);
                    }

                }

            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// INIファイルに格納したKVBagを復元
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public static IKVBag FromIniFile(string fileName, string section)
        {

            // The section is read into a fixed 4096-byte buffer. Because no CharSet is given, the
            // ANSI entry point fills it with multibyte text, which is decoded as Shift-JIS below.
            byte[] buf = new byte[4096];
            uint length = GetPrivateProfileSection(section, buf, buf.Length, fileName);
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift-JIS");
            // A missing or empty section returns length 0, which gives an empty text and so an
            // empty bag; otherwise the last byte is dropped before decoding.
            string sectionText = length > 0 ? enc.GetString(buf, 0, (int)length - 1) : string.Empty;


            // Entries in the buffer are separated by '\0', so each element is one "key=value"
            // line; any empty elements are removed by the blank check below.
            string[] items = sectionText.Split(new char[] { '\0' });
            IKVBag resultSet = new KVBag();

            foreach (string item in items)
            {
                // 空白行、コメント、行がdelimitが入っていない場合は採用しない
                if (StringUtility.IsBlank(item))
                {
                    continue;
                }
                // Lines that start with ';' are INI comments and are skipped.
                if (item.StartsWith(";"))
                {
                    continue;
                }
                if (item.Contains(@"=") == false)
                {
                    continue;
                }

                // The entry is split at "=" by the StringUtility helpers into the key and its
                // value.
                string key = StringUtility.LeftBefore(item, @"=");
                string value = StringUtility.RightAfter(item, @"=");

                resultSet.SetValue(key, value);

            }

            return resultSet;

        }

        /// <summary>
        /// G2文字列からキーバッグを掘り出す
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static KVBag FromG2String(string source)
        {
            // ret collects the raw values first; the escaped form is decoded in a second pass into
            // resultSet.
            KVBag ret = new KVBag();

            // Blank input returns null, and KVBagListUtility uses that to skip empty lines.
            if (StringUtility.IsBlank(source))
            {
                return null;
            }

            #region Use Old T71 Way

            string k = string.Empty;
            string v = string.Empty;
            // qFlag is true between an opening and a closing double quote; while it is set,
            // separators are kept as value text.
            bool qFlag = false;
            // mode is "key" while a key is being collected and "value" after its '=' has been
            // read.
            string mode = @"key";
            // This is a small state machine over key=value pairs separated by tab, space,
            // full-width space or a line break. A double-quoted value may contain those separators.
            // Example: a=1 b="x y" gives a → "1" and b → "x y".
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];

                // BNF展開しながら処理していますね…
                switch (mode)
                {
                    case @"key":
                        // Only the first '=' switches to value mode; later '=' characters fall
                        // into the value's default case and are kept, e.g. a=b=c gives a → "b=c".
                        if (c == '=')
                        {
                            mode = @"value";
                            continue;
                        }

                        // キー先頭の空白は読み飛ばす
                        if ((c == '\t' || c == ' ' || c == '\u3000' || c == '\r' || c == '\n') && StringUtility.IsBlank(k))
                        {
                            continue;
                        }
                        k = k + c;

                        break;
                    case @"value":
                        switch (c)
                        {

                            case '\t':
                            case ' ':
                            case '\u3000':
                            case '\r':
                            case '\n':

                                // 全角空白に関しては、G2独自仕様
                                if (qFlag == false)
                                {
                                    ret.SetValue(k, v);
                                    //厳密に戻す必要がある
                                    k = string.Empty;
                                    v = string.Empty;
                                    mode = @"key";
                                }
                                else
                                {
                                    v = v + c;
                                }
                                break;
                            case '"':
                                // A closing quote stores the pair at once, without waiting for a
                                // separator. An opening quote can appear mid-value: a=p"q r" gives
                                // a → "pq r".
                                if (qFlag)
                                {
                                    ret.SetValue(k, v);
                                    //厳密に戻すことが必要
                                    k = string.Empty;
                                    v = string.Empty;
                                    mode = "key";
                                    qFlag = false;
                                }
                                else
                                {
                                    qFlag = true;
                                }
                                break;
                            default:
                                v = v + c;
                                break;
                        }

                        break;
                    default:
                        break;
                }
            }
            // At the end of the input, a pending key is stored even with no '=', an empty value,
            // or an unclosed quote, e.g. "a=1 b" gives b → "". After a closing quote, k is already
            // empty, so nothing is stored twice.
            if (StringUtility.IsBlank(k) == false)
            {
                ret.SetValue(k, v);
            }

            #endregion

            // 復号して返す
            KVBag resultSet = new KVBag();
            // Only values are unescaped; keys are copied as they are.
            foreach (KeyValuePair<string, string> kvp in ret)
            {
                resultSet.SetValue(kvp.Key, UnEscape(kvp.Value));
            }

            return resultSet;
        }

        /// <summary>
        /// G2ファイルからキーバッグを掘り出す
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static KVBag FromG2File(string fileName)
        {
            // A missing file returns null, the same as in KVBagListUtility.FromG2File.
            if (System.IO.File.Exists(fileName) == false)
            {
                return null;
            }

            string source = string.Empty;

            // ファイルを読み込んで、1文字ずつ食う
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift-JIS");
            // Unlike KVBagListUtility, the whole file is parsed as a single bag, so line breaks
            // only separate pairs.
            using (System.IO.TextReader sr = new System.IO.StreamReader(fileName,enc))
            {
                source = sr.ReadToEnd();
            }

            return FromG2String(source);

        }

        /// <summary>
        /// 内部向けに組み込んであったエクセル互換エスケープを復号
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private static string UnEscape(string source)
        {
            string result = source;

            // "$b" becomes a double quote and "$M$J" becomes a line break. This runs after
            // parsing, so an escaped quote never switches quoting on or off; e.g. x=$bhi$b gives x
            // → "\"hi\"".
            result = result.Replace(@"$b", @"""");

            result = result.Replace(@"$M$J", "\n");

            return result;

        }
    }
}
