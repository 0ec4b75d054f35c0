/*
 * Converts between byte arrays and hexadecimal text, and compares arrays by content.
 */
using System;
using System.Text;

namespace TalbeRel
{
    /// <summary>
    /// バイト配列Utility
    /// </summary>
    public static class ByteUtility
    {
        /// <summary>
        /// 16進数文字列(2文字で1バイト)をバイト配列にする
        /// </summary>
        public static byte[] GetBytesFromHexString(string hex)
        {
            // The length is halved with truncation, so an odd trailing character is ignored: "ABC"
            // gives the single byte 0xAB. A non-hex pair makes Convert.ToByte throw.
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// バイト配列を大文字の16進数文字列にする
        /// </summary>
        public static string GetHexStringFromBytes(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                // X2 pads to two uppercase digits, so 0x0A becomes "0A" and round-trips through
                // GetBytesFromHexString.
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 内容が等しいか
        /// </summary>
        public static bool CompareBytes(byte[] a, byte[] b)
        {
            // Two nulls count as equal; a single null counts as unequal.
            if (a == null || b == null) return a == b;
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i]) return false;
            }
            return true;
        }
    }
}
