/*
 * Computes a SHA-1 digest of a file or stream and turns it into text of the form type, colon,
 * hexadecimal value, or parses such text back. To hash a file, CreateFileHashData calls
 * CreateHashData, which picks the algorithm from the HashType and wraps the digest bytes in a new
 * instance. CheckFileHashData hashes a file, parses the expected text through
 * CreateHashDataFromHashDataString and compares the two with Equals. Each instance holds only a
 * type and a byte array, both set once in the private constructor, so text from GetFileHashData
 * parses back to an equal instance.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using TalbeRel.IO;

namespace TalbeRel.Encrypt
{
    /// <summary>
    /// データハッシュ値クラス
    /// ハッシュタイプ(SHA-1)とハッシュ値生成機能を備える。
    /// </summary>
    public class HashData
    {
        /// <summary>
        /// ハッシュタイプ
        /// </summary>
        public enum HashType
        {
            /// <summary>
            /// This is the only member, so every switch and parse in this class resolves to it; a
            /// new member would need a case in CreateHashAlgorithm and a match in GetHashType.
            /// </summary>
            SHA1 // SHA-1(160bit)
        }
        
        /// <summary>
        /// Set only by the constructor; Equals compares it, and HashTypeString prints its enum
        /// name.
        /// </summary>
        private HashType mHashType;

        /// <summary>
        /// Raw digest bytes, never null after construction; Equals compares them through
        /// ByteUtility.CompareBytes, and HashStringValue turns them into hex.
        /// </summary>
        private byte[] mHashValue;

        /// <summary>
        /// ファイルハッシュ文字列を作成する。
        /// </summary>
        /// <param name="fileName">対象ファイル名</param>
        /// <returns>ファイルハッシュ文字列(HashData形式)</returns>
        public static string GetFileHashData(string fileName)
        {
            // Opens, hashes and closes the file, then formats the result as type, colon, hex.
            HashData hd = CreateFileHashData(fileName);
            return hd.HashDataString;
        }

        /// <summary>
        /// ハッシュ値を比較する。
        /// ハッシュ値は、SHA1で計算する。
        /// </summary>
        /// <param name="fileName">ハッシュ値を計算するファイル名</param>
        /// <param name="hashData">比較用ハッシュデータ(HashData形式文字列)</param>
        /// <returns>真ならば一致、偽ならば不一致</returns>
        public static bool CheckFileHashData(string fileName, string hashData)
        {
            // fileNameのファイルからハッシュ値を取得する
            HashData fileHashData = CreateFileHashData(fileName);

            // hashDataを元にHashDataを生成する
            HashData inputHashData = CreateHashDataFromHashDataString(hashData);

            // True only when both the type and the digest bytes match; a null, empty or
            // unknown-type hashData throws from the parse above rather than returning false.
            return fileHashData.Equals(inputHashData);
        }

        /// <summary>
        /// ファイルのハッシュデータを生成する。
        /// </summary>
        /// <param name="fileName">指定ファイル</param>
        /// <returns>当ハッシュタイプによるファイル指文字比較ハッシュ集合</returns>
        public static HashData CreateFileHashData(string fileName)
        {
            // The stream opened here lets other readers share the file but not writers, and the
            // using block closes it even if hashing throws.
            FilePath inputFilePath = new FilePath(fileName);
            using (Stream inStream = inputFilePath.GetInputStream())
            {
                return CreateHashData(inStream);
            }
        }

        /// <summary>
        /// ストリームからHashDataを作成する。
        /// </summary>
        /// <param name="inputStream">ハッシュ値を生成するストリーム</param>
        /// <returns>当ハッシュタイプによるストリーム比較ハッシュ集合</returns>
        public static HashData CreateHashData(Stream inputStream)
        {
            // Fixes the type to SHA-1, the only one defined.
            return CreateHashData(HashType.SHA1, inputStream);
        }

        /// <summary>
        /// 指定ハッシュタイプでストリームからHashDataを作成する。
        /// </summary>
        /// <param name="hashType">ハッシュ作成のタイプを指定する(SHA-1)</param>
        /// <param name="inputStream">ハッシュ値を生一するInputStream</param>
        /// <returns>当ハッシュタイプによるストリーム比較ハッシュ集合</returns>
        public static HashData CreateHashData(HashType hashType, Stream inputStream)
        {
            HashAlgorithm alg = CreateHashAlgorithm(hashType);
            // ComputeHash reads from the stream's current position to its end, so a stream that
            // has already been partly read hashes only the rest; this method does not close the
            // stream, so the caller still owns it.
            byte[] hashValue = alg.ComputeHash(inputStream);

            return new HashData(hashType, hashValue);
        }

        /// <summary>
        /// HashData形式文字列からHashDataを作成する。
        /// </summary>
        /// <param name="hashData">HashData形式文字列</param>
        /// <returns>当ハッシュタイプによるストリーム比較ハッシュ集合</returns>
        private static HashData CreateHashDataFromHashDataString(string hashData)
        {
            if (string.IsNullOrEmpty(hashData))
            {
                throw new ArgumentNullException("hashData");
            }

            string hashTypeStr;
            string hashValueStr;

            // hashDataから、ハッシュタイプとハッシュ値を取り出す
            int colonIdx = hashData.IndexOf(":");
            // A leading colon means no type: ":ABCD" yields SHA-1 with value "ABCD".
            if (colonIdx == 0)
            {
                hashTypeStr = "";
                hashValueStr = hashData.Substring(1);
            }
            else if (colonIdx > 0)
            {
                // Only the first colon splits, so "SHA1:AB:CD" gives type "SHA1" and leaves
                // "AB:CD" to the hex parser.
                hashTypeStr = hashData.Substring(0, colonIdx);
                hashValueStr = hashData.Substring(colonIdx + 1);
            }
            else
            {
                // Without any colon, the whole string is taken as the hex value and the type
                // defaults to SHA-1.
                hashTypeStr = "";
                hashValueStr = hashData;
            }

            // ハッシュタイプを求める
            HashType hashType = GetHashType(hashTypeStr);
            // ハッシュ値を求める
            byte[] hashValue = ByteUtility.GetBytesFromHexString(hashValueStr);

            // そこからHashDataを作成して返す
            return new HashData(hashType, hashValue);
        }

        /// <summary>
        /// 文字列からHashTypeを求める。ヌルの場合はHashType.SHA-1を返す。
        /// </summary>
        /// <param name="hashTypeStr">ハッシュタイプ[内部で大文字化して処理されます]</param>
        /// <returns>HashType列挙型</returns>
        private static HashType GetHashType(string hashTypeStr)
        {
            // null,""の場合はSHA-1を返す。
            if (string.IsNullOrEmpty(hashTypeStr))
            {
                return HashType.SHA1;
            }

            // HashTypeの取り出し
            string upper = hashTypeStr.ToUpper();
            // After uppercasing, accepts text that contains "SHA" and has a "1" after its first
            // character, so "sha1" and "Sha-1" both match; anything else falls through to the
            // exception.
            if (upper.IndexOf("SHA") >= 0 && upper.IndexOf("1") > 0)
            {
                return HashType.SHA1;
            }

            // HashType不明
            string msg = "未サポートのハッシュタイプです(" + hashTypeStr + ")";
            // The message quotes the caller's text as given, not the uppercased copy.
            throw new ArgumentException(msg);
        }

        /// <summary>
        /// HashTypeからHashAlgorithmインスタンスを作成する。
        /// </summary>
        /// <param name="hashType">ハッシュ作成のタイプを指定する(SHA-1)</param>
        /// <returns>SHAのHashAlgorithmクラス</returns>
        private static HashAlgorithm CreateHashAlgorithm(HashType hashType)
        {
            switch (hashType)
            {
                // SHA-1(暗号化、ダイジェスト、ハッシュ生成)
                case HashType.SHA1:
                    // A new algorithm object is created on every hash call, so no instance is
                    // reused from call to call.
                    return new SHA1Managed(); // 160bit
            }

            // 不明なHashTypeが来たとき
            throw new NotSupportedException("未サポートのハッシュアルゴリズムが指定されました");
        }

        /// <summary>
        /// HashDataの新規インスタンスを作成する。
        /// </summary>
        /// <param name="hashType">ハッシュタイプ(SH1)を指定する</param>
        /// <param name="hashValue">ハッシュ値を指定する</param>
        private HashData(HashType hashType, byte[] hashValue)
        {
            mHashType = hashType;
            mHashValue = hashValue;
            // Rejects only null; an empty digest array is accepted.
            if (mHashValue == null)
            {
                throw new ArgumentNullException("hashValue");
            }
        }

        /// <summary>
        /// オブジェクトの内容が等しいかを判定する。
        /// </summary>
        /// <param name="other">比較対象</param>
        /// <returns>等しい場合は真、異なる場合は偽</returns>
        public bool Equals(HashData other)
        {
            // A null argument gives false; two instances with the same type and the same byte
            // content are equal, whichever method built them.
            return other != null
                && mHashType == other.mHashType
                && ByteUtility.CompareBytes(mHashValue, other.mHashValue);
        }

        /// <summary>
        /// ハッシュタイプを文字列で取得する。
        /// </summary>
        public string HashTypeString
        {
            // Formats the enum member's name, for example "SHA1", which GetHashType accepts when
            // parsing it back.
            get { return string.Format("{0}", mHashType); }
        }

        /// <summary>
        /// ハッシュ値を16進数文字列に取得する。
        /// </summary>
        public string HashStringValue
        {
            get { return ByteUtility.GetHexStringFromBytes(mHashValue); }
        }

        /// <summary>
        /// HashData文字列を取得する。
        ///    HashData:= HashType ":" HashValue
        ///       HashValue := [Ascii.Hex] stream
        /// </summary>
        public string HashDataString
        {
            // Produces the shape that CreateHashDataFromHashDataString parses: the type name, one
            // colon, then the hex value.
            get { return string.Format("{0}:{1}", HashTypeString, HashStringValue); }
        }

        /// <summary>
        /// HashData 文字列を取得する
        /// </summary>
        /// <returns>HashData形式文字列</returns>
        public override string ToString()
        {
            return HashDataString;
        }
    }
}
