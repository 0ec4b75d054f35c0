/*
 * Stores a password only as a hash string and checks a candidate by hashing it the same way and
 * comparing the two strings ordinally. SetPassword hashes and stores the password, and
 * Authenticate hashes and compares. Data exposes or replaces the stored hash as UTF-16 bytes, so
 * it can be saved and loaded back without hashing it again. Hashing uses the CreateHashString
 * callback when one is assigned and StringUtility.GetHashString otherwise, so the same hasher must
 * be in place for SetPassword and every later Authenticate, or matching passwords will not compare
 * equal.
 */
using System;

#pragma warning disable 1591

namespace TalbeRel.Authentication
{
    /// <summary>
    /// パスワード入力を必要とする認証
    /// </summary>
    public class PasswordAuthentication : IAuthentication, IPasswordAuthentication
    {
        /// <summary>
        /// ハッシュ文字列作成処理
        /// </summary>
        public CreateHashStringCallback CreateHashString;

        /// <summary>
        /// ハッシュ化されたパスワードのバイト列(Unicode)
        /// ・未設定の場合は空文字列のバイト列を返す
        /// </summary>
        public byte[] Data
        {
            get
            {
                // A null stored hash is turned into "", so the getter never returns null, and an
                // unset password gives an empty byte array.
                String pass = null;

                if (this.HashedPassword != null)
                {
                    pass = this.HashedPassword;
                }

                if (pass == null)
                {
                    pass = "";
                }

                byte[] data = System.Text.Encoding.Unicode.GetBytes(pass);

                return data;
            }
            set
            {
                // A null assignment is ignored and keeps the current hash; it does not clear the
                // password, which only SetPassword(null) does.
                if (value == null) return;
                
                // The bytes are decoded as UTF-16 and stored as they are, without hashing, so they
                // must already be a hash from the same hasher, such as bytes from an earlier Data
                // read.
                String passwd = System.Text.Encoding.Unicode.GetString(value);
                this.HashedPassword = passwd;
            }
        }

        /// <summary>
        /// パスワードが設定されているか
        /// </summary>
        public bool DataExists
        {
            get
            {
                // Null and "" both count as no password; "" can come from assigning an empty array
                // to Data.
                if (this.HashedPassword == null)
                {
                    return false;
                }

                if (this.HashedPassword.Length == 0)
                {
                    return false;
                }

                return true;
            }

        }
        /// <summary>
        /// パスワードのバイト列で認証します
        /// </summary>
        /// <param name="data">パスワードのバイト列(Unicode)</param>
        /// <returns>認証に成功すればtrue</returns>
        public bool Authenticate(byte[] data)
        {
            if (data == null)
            {
                return false;
            }

            // Decoded with the same UTF-16 encoding that Data uses, then checked exactly like a
            // typed password.
            String str = System.Text.Encoding.Unicode.GetString(data);
            return this.Authenticate(str);
        }

        /// <summary>
        /// パスワードで認証します
        /// </summary>
        /// <param name="str">パスワード</param>
        /// <returns>認証に成功すればtrue</returns>
        public bool Authenticate(String str)
        {
            if (str == null)
            {
                return false;
            }

            // With no password set, every attempt returns false instead of succeeding.
            if (this.HashedPassword == null)
            {
                return false;
            }


            String strHash = GetHashString(str); // Get the hash string.

            // A null hash raises ApplicationException instead of returning false, so a failing
            // hasher shows up as an error rather than as a wrong password.
            if (strHash == null)
            {
                throw new ApplicationException("ハッシュ文字列の作成に失敗");
            }

            if (strHash.Equals(this.HashedPassword))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// パスワードを設定します
        /// </summary>
        /// <param name="password">新しいパスワード (nullの場合は解除)</param>
        public void SetPassword(String password)
        {
            // Null clears the password, after which DataExists is false and Authenticate returns
            // false.
            if (password == null)
            {
                this.HashedPassword = null;
                return;
            }

            String strHash = GetHashString(password);


            if (strHash == null)
            {
                throw new ApplicationException("ハッシュ文字列の作成に失敗");
            }


            this.HashedPassword = strHash;
            return;

        }

        public string HashedPassword { get; set; }

        /// <summary>
        /// パスワードのハッシュ文字列を作成します
        /// </summary>
        /// <param name="password">パスワード</param>
        /// <returns>ハッシュ文字列</returns>
        private string GetHashString(String password)
        {
            // The hasher is chosen on every call, so replacing CreateHashString after SetPassword
            // changes the hash that later inputs are compared against.
            if (this.CreateHashString == null)
            {
                return StringUtility.GetHashString(password);
            }

            return this.CreateHashString(password);
        }

    }
}
