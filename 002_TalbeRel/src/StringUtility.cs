/*
 * Provides small string helpers used across the library: blank tests, case-insensitive comparison,
 * key normalisation, splitting on a separator, table-driven replacement, full-width to half-width
 * conversion and SHA-256 hashing to hex text.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace TalbeRel
{
    /// <summary>
    /// 文字列Utility
    /// </summary>
    public static class StringUtility
    {
        /// <summary>
        /// null、空、空白(全角空白を含む)だけの文字列ならtrue
        /// </summary>
        public static bool IsBlank(string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        /// <summary>
        /// 大文字小文字を区別せずに比較する。nullどうしは等しい。
        /// </summary>
        public static bool IsEqual(string a, string b)
        {
            // The comparison is ordinal and ignores case, so culture rules play no part. Two nulls
            // are equal, while null and "" differ.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 辞書のキーに使う正規形(前後の空白を除き小文字にする)
        /// </summary>
        public static string Cannonicate(string s)
        {
            // Null becomes "", so " Key " and "key" both map to the dictionary key "key".
            return (s ?? string.Empty).Trim().ToLowerInvariant();
        }

        /// <summary>
        /// 最初のsepより前の文字列。sepがなければ全体。
        /// </summary>
        public static string LeftBefore(string s, string sep)
        {
            // Example: LeftBefore("a=b=c", "=") gives "a", and RightAfter with the same arguments
            // gives "b=c".
            int idx = s.IndexOf(sep, StringComparison.Ordinal);
            return idx < 0 ? s : s.Substring(0, idx);
        }

        /// <summary>
        /// 最初のsepより後の文字列。sepがなければ空文字列。
        /// </summary>
        public static string RightAfter(string s, string sep)
        {
            int idx = s.IndexOf(sep, StringComparison.Ordinal);
            return idx < 0 ? string.Empty : s.Substring(idx + sep.Length);
        }

        /// <summary>
        /// 表のキーの文字を値の文字列に置き換える
        /// </summary>
        public static string Escape(string s, Dictionary<string, string> escChars)
        {
            // Pairs are applied one after another in the dictionary's enumeration order, so text
            // produced by one pair can be matched by a later key.
            foreach (var kv in escChars)
            {
                s = s.Replace(kv.Key, kv.Value);
            }
            return s;
        }

        /// <summary>
        /// Escapeの逆変換
        /// </summary>
        public static string UnEscape(string s, Dictionary<string, string> escChars)
        {
            foreach (var kv in escChars)
            {
                // Each value is replaced back by its key, in the same enumeration order that
                // Escape uses.
                s = s.Replace(kv.Value, kv.Key);
            }
            return s;
        }

        /// <summary>
        /// 最初のleftと次のrightに挟まれた文字列。見つからなければsのまま。
        /// </summary>
        public static string DeQuote(string s, string left, string right)
        {
            int l = s.IndexOf(left, StringComparison.Ordinal);
            if (l < 0) return s;
            int start = l + left.Length;
            // The search for right starts after left, so identical delimiters work:
            // DeQuote("x'ab'y", "'", "'") gives "ab".
            int r = s.IndexOf(right, start, StringComparison.Ordinal);
            if (r < 0) return s;
            return s.Substring(start, r - start);
        }

        /// <summary>
        /// 全角英数記号と全角空白を半角にする。その他の文字はそのまま。
        /// </summary>
        public static string ZenkakuToHankaku(string s)
        {
            if (s == null) return s;
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                // Full-width ASCII U+FF01..U+FF5E lies 0xFEE0 above its half-width form, so 'Ａ'
                // (U+FF21) becomes 'A' (U+0041).
                if (c >= '\uFF01' && c <= '\uFF5E') sb.Append((char)(c - 0xFEE0));
                else if (c == '\u3000') sb.Append(' ');
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 文字列(UTF-8)のSHA-256ハッシュを16進数文字列で返す
        /// </summary>
        public static string GetHashString(string s)
        {
            using (var sha = SHA256.Create())
            {
                // Null is hashed as an empty string, and the 32-byte digest becomes 64 uppercase
                // hex characters.
                return ByteUtility.GetHexStringFromBytes(sha.ComputeHash(Encoding.UTF8.GetBytes(s ?? string.Empty)));
            }
        }
    }
}
