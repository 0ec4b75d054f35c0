/*
 * Checks the file hash helper, password-based string encryption and password authentication.
 * HashData produces an algorithm-prefixed hex digest and verifies a file against it.
 * PasswordEncrypter must round-trip with the right password and fail to return the text with a
 * wrong one. PasswordAuthentication keeps a hashed form in its Data bytes, and those bytes can be
 * moved to another instance.
 */
using System;
using System.IO;
using TalbeRel.Authentication;
using TalbeRel.Encrypt;
using Xunit;

namespace JalsaLia.Tests.TalbeRel
{
    public class SecurityTests
    {
        [Fact]
        public void FileHashIsCheckedAgainstItsHashData()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "abc");
            var hd = HashData.GetFileHashData(path);
            // SHA-1 of "abc"
            Assert.Equal("SHA1:A9993E364706816ABA3E25717850C26C9CD0D89D", hd);
            Assert.True(HashData.CheckFileHashData(path, hd));
            // A bare digest without the SHA1: prefix is accepted, and hex case does not matter.
            Assert.True(HashData.CheckFileHashData(path, "a9993e364706816aba3e25717850c26c9cd0d89d"));
            File.WriteAllText(path, "abd");
            Assert.False(HashData.CheckFileHashData(path, hd));
            // An unsupported algorithm prefix is an argument error, not a mismatch.
            Assert.Throws<ArgumentException>(() => HashData.CheckFileHashData(path, "MD5:00"));
            File.Delete(path);
        }

        [Fact]
        public void EncryptedStringDecryptsOnlyWithItsPassword()
        {
            var enc = PasswordEncrypter.EncryptString("秘密のtext", "pw1");
            Assert.NotEqual("秘密のtext", enc);
            Assert.Equal("秘密のtext", PasswordEncrypter.DecryptString(enc, "pw1"));
            Assert.Equal("x", PasswordEncrypter.DecryptString(PasswordEncrypter.EncryptString("x")));
            string wrong = null;
            // A wrong password may either throw CryptographicException or yield other text; in
            // both cases the original must not come back.
            try { wrong = PasswordEncrypter.DecryptString(enc, "pw2"); } catch (System.Security.Cryptography.CryptographicException) { }
            Assert.NotEqual("秘密のtext", wrong);
        }

        [Fact]
        public void SameTextEncryptsDifferentlyAndEarlierCiphertextsStillDecrypt()
        {
            var a = PasswordEncrypter.EncryptString("同じtext", "pw1");
            var b = PasswordEncrypter.EncryptString("同じtext", "pw1");
            // Each encryption uses a fresh salt, so equal input gives different ciphertexts, and
            // both still decrypt.
            Assert.NotEqual(a, b);
            Assert.Equal("同じtext", PasswordEncrypter.DecryptString(a, "pw1"));
            Assert.Equal("同じtext", PasswordEncrypter.DecryptString(b, "pw1"));
            // written with the fixed salt that earlier versions used
            Assert.Equal("既存のtext", PasswordEncrypter.DecryptString("DfRXhR9QD60Z2IJsYBHWqV==", "pw1"));
        }

        [Fact]
        public void PasswordAuthenticationAcceptsOnlyTheSetPassword()
        {
            var auth = new PasswordAuthentication();
            Assert.False(auth.DataExists);
            Assert.False(auth.Authenticate("any"));
            auth.SetPassword("正しいpass");
            Assert.True(auth.DataExists);
            Assert.NotEqual("正しいpass", auth.HashedPassword);
            Assert.True(auth.Authenticate("正しいpass"));
            // The comparison is case-sensitive.
            Assert.False(auth.Authenticate("正しいPASS"));

            // the stored bytes carry the password over to another instance
            var other = new PasswordAuthentication { Data = auth.Data };
            // The byte overload accepts the password encoded as UTF-16 bytes from
            // Encoding.Unicode.
            Assert.True(other.Authenticate(System.Text.Encoding.Unicode.GetBytes("正しいpass")));
            Assert.False(other.Authenticate("wrong"));
            // After SetPassword(null) the earlier password no longer passes.
            other.SetPassword(null);
            Assert.False(other.Authenticate("正しいpass"));
        }
    }
}
