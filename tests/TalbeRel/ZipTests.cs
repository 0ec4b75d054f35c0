/*
 * Builds ZIP archives whose entry names use code page 932, one plain and one password-protected.
 * It then reads an entry through the combined archive path and extracts the protected archive.
 * Extraction must fail with MyBadPasswordException unless the password set on the create
 * parameters is supplied.
 */
using System;
using System.IO;
using TalbeRel.Zip;
using Xunit;

namespace JalsaLia.Tests.TalbeRel
{
    public class ZipTests
    {
        [Fact]
        public void ZipWithJapaneseNameAndPasswordExtractsOnlyWithThatPassword()
        {
            var work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var src = Path.Combine(work, "src");
            Directory.CreateDirectory(src);
            File.WriteAllText(Path.Combine(src, "訴状.txt"), "本文");
            var zip = Path.Combine(work, "out", "a.zip");

            var param = ZipUtil.GetCreateParam932();
            param.Password = "secret";
            // The file is stored in the archive under the folder 書類.
            ZipUtil.CreateZipFile932(zip, Path.Combine(src, "訴状.txt"), "書類");
            // Creating from the source directory with an empty folder name is expected to throw
            // exactly Exception.
            Assert.Throws<Exception>(() => ZipUtil.CreateZipFile932(zip, src, ""));
            var zipPw = Path.Combine(work, "pw.zip");
            ZipUtil.CreateZipFile932(zipPw, Path.Combine(src, "訴状.txt"), "書類", param);

            // plain archive: entry name survives in code page 932 and is readable through "!/"
            Assert.True(ZipUtil.IsZipFile(zip, ZipUtil.GetCreateParam932()));
            // A plain text file is not recognised as an archive.
            Assert.False(ZipUtil.IsZipFile(Path.Combine(src, "訴状.txt"), ZipUtil.GetCreateParam932()));
            using (var s = new StreamReader(ZipUtil.GetInputStream(ZipUtil.CombinPath(zip, "書類/訴状.txt"))))
                Assert.Equal("本文", s.ReadToEnd());
            // A missing entry yields null instead of throwing.
            Assert.Null(ZipUtil.GetInputStream(zip, "none.txt"));

            var outDir = Path.Combine(work, "x");
            Assert.Throws<ZipUtil.MyBadPasswordException>(() => ZipUtil.ExtractZipAll(zipPw, outDir));
            // No password through the param overload: a wrong ZipCrypto password passes the
            // library's one-byte check once in 256 archives and then fails as a CRC error instead.
            Assert.Throws<ZipUtil.MyBadPasswordException>(() => ZipUtil.ExtractZipAll(zipPw, outDir, ZipUtil.GetCreateParam932()));
            ZipUtil.ExtractZipAll(zipPw, outDir, param);
            Assert.Equal("本文", File.ReadAllText(Path.Combine(outDir, "書類", "訴状.txt")));
            Directory.Delete(work, true);
        }
    }
}
