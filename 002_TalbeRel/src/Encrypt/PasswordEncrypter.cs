/*
 * Encrypts and decrypts strings with RijndaelManaged under a key derived from a password. Each
 * encryption draws a random 24-byte salt, derives key and IV from password and salt with
 * Rfc2898DeriveBytes, and returns Base64 of the salt followed by the ciphertext. Decryption tells
 * that layout from an older saltless one by length alone and derives key and IV the same way, with
 * a fixed salt for the older form, so both directions must use identical derivation settings. The
 * one-argument overloads apply the built-in Default_Password.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace TalbeRel.Encrypt
{
    /// <summary>
    /// パスワードによる文字列の暗号化と復号を行う
    /// </summary>
    public static class PasswordEncrypter
    {
        #region 秘匿パスワード
        /// <summary>
        /// Used by the one-argument overloads; data encrypted with it can be decrypted only with
        /// the same value.
        /// </summary>
        private const String Default_Password = "YOUR_DEFAULT_PASSWORD";
        #endregion

        //暗号文の先頭に付けるSaltの長さ（ブロック長の倍数でないので、Saltのない旧形式の暗号文と長さで区別できる）
        private const int SaltSize = 24;

        /// <summary>
        /// 所定のパスワードで暗号化化された文字列を返す
        /// </summary>
        /// <param name="sourceString">入力情報</param>
        /// <returns>暗号化した文字列</returns>
        public static String EncryptString(String sourceString)
        {
            // 所定のパスワードで返却する
            return EncryptString(sourceString, Default_Password);
        }

        /// <summary>
        /// 所定のパスワードで復号された文字列を返す
        /// </summary>
        /// <param name="sourceString">暗号化された文字列</param>
        /// <returns>復号した文字列</returns>
        public static String DecryptString(String sourceString)
        {
            // 所定のパスワードで返却する
            return DecryptString(sourceString, Default_Password);
        }

        /// <summary>
        /// 暗号化化された文字列を返す
        /// </summary>
        /// <param name="sourceString">プレーン文字</param>
        /// <param name="password">パスワード</param>
        /// <returns>暗号化された文字列</returns>
        public static String EncryptString(String sourceString, String password)
        {
            //AES暗号化サービスプロバイダ
            var myAes = new RijndaelManaged();

            //共有鍵を作成（暗号化ごとに乱数のSaltを使う）
            byte[] salt = new byte[SaltSize];
            // A fresh salt per call means the same text and password encrypt to different output
            // each time.
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(salt);
            }
            byte[] key;
            byte[] iv;
            // With RijndaelManaged defaults (256-bit key, 128-bit block) this yields a 32-byte key
            // and a 16-byte IV.
            PasswordEncrypter.GenerateKeyFromPassword(
                password, salt, myAes.KeySize, out key, myAes.BlockSize, out iv);

            //共有鍵と初期化ベクタを設定
            myAes.Key = key;
            myAes.IV = iv;

            //暗号化方法 PKCS#7
            //明示的な指定不要、デフォルト値
            using (ICryptoTransform encryptor = myAes.CreateEncryptor())
            {
                byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(sourceString);
                // PKCS#7 padding makes the ciphertext a whole number of 16-byte blocks, at least
                // one block even for an empty string.
                byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);

                //Saltを暗号文の前に付けて返す
                byte[] result = new byte[salt.Length + encBytes.Length];
                salt.CopyTo(result, 0);
                encBytes.CopyTo(result, salt.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// 復号された文字列を返す
        /// </summary>
        /// <param name="sourceString">暗号化された文字列</param>
        /// <param name="password">パスワード</param>
        /// <returns>復号された文字列</returns>
        public static String DecryptString(String sourceString, String password)
        {
            //AES暗号化サービスプロバイダ
            var myAes = new RijndaelManaged();

            //共有鍵を作成（先頭にSaltが付いていればそれを、旧形式の暗号文なら固定のSaltを使う）
            byte[] strBytes = System.Convert.FromBase64String(sourceString);
            byte[] salt = null;
            int offset = 0;
            // Salted data is 24 + 16n bytes, which leaves remainder 8 modulo 16, while the older
            // saltless form is an exact multiple of 16: 40 bytes is read as salted, 32 bytes as
            // the older form.
            if (strBytes.Length % (myAes.BlockSize / 8) != 0)
            {
                offset = SaltSize;
                salt = new byte[SaltSize];
                // The first 24 bytes are the salt, and offset then skips them so only the
                // ciphertext is decrypted.
                Array.Copy(strBytes, salt, SaltSize);
            }
            byte[] key;
            byte[] iv;
            PasswordEncrypter.GenerateKeyFromPassword(
                password, salt, myAes.KeySize, out key, myAes.BlockSize, out iv);

            //共有鍵と初期化ベクタを設定
            myAes.Key = key;
            myAes.IV = iv;

            //暗号化方法 PKCS#7
            //明示的な指定不要、デフォルト値
            using (ICryptoTransform decryptor = myAes.CreateDecryptor())
            {
                // A CryptographicException from TransformFinalBlock, such as one for bad padding,
                // is not caught here and reaches the caller.
                return System.Text.Encoding.UTF8.GetString(decryptor.TransformFinalBlock(strBytes, offset, strBytes.Length - offset));
            }
        }

        /// <summary>
        /// Key and IV come from one derived byte stream, so order matters: the key takes the first
        /// keySize/8 bytes and the IV the next blockSize/8 bytes. Swapping these calls or changing
        /// the 1000 iterations would make existing ciphertext undecryptable.
        /// </summary>
        private static void GenerateKeyFromPassword(
            string password,
            byte[] salt,
            int keySize,
            out byte[] key,
            int blockSize,
            out byte[] iv)
        {
            //Saltがなければ旧形式の暗号文を読むための固定のSaltを使う
            //Saltは8バイト以上であること
            if (salt == null)
            {
                System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();
                // Fixed salt for the saltless format; Rfc2898DeriveBytes rejects salts shorter
                // than 8 bytes, and changing this text would make older ciphertext unreadable.
                salt = utf8.GetBytes("saltは必ず8バイト以上");
            }

            //Saltを使い、PasswordからAESの共有鍵を生成する
            var deriveBytes = new Rfc2898DeriveBytes(password, salt);

            //反復回数を設定
            deriveBytes.IterationCount = 1000;

            //共有鍵と初期化ベクタを取得
            key = deriveBytes.GetBytes(keySize / 8);
            iv = deriveBytes.GetBytes(blockSize / 8);
        }
    }

}
