/*
 * Provides file helpers: a fixed text encoding, a writability test that also prepares the target
 * folder, and saving a stream's contents to disk.
 */
using System.IO;
using System.Text;

namespace TalbeRel.IO
{
    /// <summary>
    /// ファイルUtility
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// テキストファイルのエンコーディング(Shift-JIS)
        /// </summary>
        public static Encoding FileEncoding
        {
            get { return Encoding.GetEncoding(932); }
        }

        /// <summary>
        /// ファイルに書き込めるかを検証する。保存先のディレクトリがなければ作る。
        /// </summary>
        public static bool ProveFileAccess(string path)
        {
            if (StringUtility.IsBlank(path)) return false;
            try
            {
                var full = Path.GetFullPath(path);
                var dir = Path.GetDirectoryName(full);
                // The folder is created even when a later check returns false, so calling this has
                // a side effect. An invalid path that makes GetFullPath throw is caught and gives
                // false.
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                if (Directory.Exists(full)) return false;
                // A path naming an existing directory or a read-only file is not writable; a file
                // that does not exist yet passes.
                if (File.Exists(full) && (File.GetAttributes(full) & FileAttributes.ReadOnly) != 0) return false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool FileExists(string path)
        {
            return !StringUtility.IsBlank(path) && File.Exists(path);
        }

        /// <summary>
        /// Streamの内容をファイルに保存する。streamがnullならfalse。
        /// </summary>
        public static bool SaveBinaryStream(Stream stream, string path)
        {
            if (stream == null) return false;
            try
            {
                // FileMode.Create truncates an existing file. CopyTo starts at the stream's
                // current position, so a stream already read to its end produces an empty file.
                using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fs);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
