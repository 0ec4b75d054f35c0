using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace TalbeRel.IO {
    /// <summary>
    /// IOUials
    /// </summary>
    public static class IOUtils {

        /// <summary>
        /// CopyStream
        /// </summary>
        public static void CopyStream(Stream inputStream, Stream outputStream) {
            // Copies in 4096-byte blocks until Read returns 0; neither stream is flushed, closed
            // or rewound.
            byte[] bytes = new byte[4096];
            int len;
            while ((len = inputStream.Read(bytes, 0, 4096)) > 0) {
                outputStream.Write(bytes, 0, len);
            }
        }

        /// <summary>
        /// ü¼LX[strÈÇ¾ß±ÌÂÌã¼[h
        /// </summary>
        public static System.IO.Stream GetInputStream(string filePath) {
            return new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
        }

        /// <summary>
        /// oÍ¼LX[strÈÇ¾ß±ÌÂÌã¼[h
        /// </summary>
        public static System.IO.Stream GetOutputStream(string filePath) {
            // Missing parent folders are made first (a bare file name has none); FileMode.Create
            // then truncates any existing file.
            string dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }
            return new FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Write);
        }

        /// <summary>
        /// fBNgRs[
        /// </summary>
        public static void CopyDirectory(string fromDir, string toDir) {

            // storagePath PathBase ÍûüÊö¶Ä¹È¢Ù£Iltl
            string sep = Path.DirectorySeparatorChar.ToString();
            if ((toDir.TrimEnd(Path.DirectorySeparatorChar) + sep).StartsWith(fromDir.TrimEnd(Path.DirectorySeparatorChar) + sep)) {
                // A destination inside the source would be copied into itself again at every
                // recursion level, so it is refused before anything is written. Both end in a
                // separator, so a sibling whose name merely starts with the source's is not refused.
                throw new Exception(string.Format("コピー元({0})とコピー先({1})がネストしているのでコピーできません", fromDir, toDir) );
            }
            if (!Directory.Exists(toDir)) {
                Directory.CreateDirectory(toDir);
            }
            // Files are copied first, overwriting any of the same name, then each subfolder
            // recursively; empty subfolders are still created.
            string[] files = Directory.GetFiles(fromDir);
            foreach (string file in files) {
                string fileTo = Path.Combine(toDir, Path.GetFileName(file));
                File.Copy(file, fileTo, true);
            }

            string[] directories = Directory.GetDirectories(fromDir);
            foreach (string directory in directories) {
                //storageDirectory storagêÉêèÄªI
                CopyDirectory(directory, Path.Combine(toDir, Path.GetFileName(directory)));
            }
        }

        /// <summary>
        /// fBNgíú
        /// </summary>
        public static void DeleteDirectory(string dir) {
            DirectoryInfo di = new DirectoryInfo(dir);
            // Delete(true) fails on read-only entries, so the flag is cleared across the whole
            // tree first.
            RemoveReadonlyAttribute(di);

            di.Delete(true);    
        }

        /// <summary>
        /// º[ÉÌÄÝÄ çè©é Ì·©çÈ¢
        /// </summary>
        private static void RemoveReadonlyAttribute(DirectoryInfo dirInfo) {
            //³èªßõíç¹ç
            if ((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                // Setting Normal also clears any other attribute, not only ReadOnly.
                dirInfo.Attributes = FileAttributes.Normal;
            }
            //t@CÌW
            foreach (FileInfo fileInfo in dirInfo.GetFiles()) {
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                    fileInfo.Attributes = FileAttributes.Normal;
                }
            }
            //tH_ÌÄÝo·
            foreach (DirectoryInfo directoryInfo in dirInfo.GetDirectories()) {
                //Ä¼
                RemoveReadonlyAttribute(directoryInfo);
            }
        }

        /// <summary>
        /// fBNg ø¯Ì«  ì¬·é
        /// </summary>
        /// <returns> trueúF³íIº¸s</returns>
        public static bool CreateDirectory(string dirPath) {
            // An existing folder counts as success; any failure to create is swallowed and
            // reported only as false.
            if (Directory.Exists(dirPath)) {
                return true;
            } //fBNgÅJpÍ¸souÞ
            try {
               Directory.CreateDirectory(dirPath);
                return true;
            } catch {
            }
            return false;
        }



        /// <summary>
        /// Streamðè¯µÈª çIðJ­
        /// </summary>
        public static System.IO.Stream OpenTransactStream(string path, TransactStreamMode mode) {
            // The default retry window is wait = 1.
            return OpenTransactStream(path, mode, 1);
        }

        /// <summary>
        /// Streamðè¯µÈª çIðJ­
        /// </summary>
        public static System.IO.Stream OpenTransactStream(string path, TransactStreamMode mode, int wait) {
            FileMode fmode = System.IO.FileMode.Open;
            FileAccess facc = System.IO.FileAccess.Read;
            FileShare fshr = System.IO.FileShare.Read;

            // InputOnly reads with shared read access and never creates folders; every other mode
            // creates missing parent folders (a bare file name has none) and locks the file
            // exclusively.
            if (mode != TransactStreamMode.InputOnly) {
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }
                switch (mode) {
                    case TransactStreamMode.OutputOnly:
                        // Create truncates an existing file.
                        fmode = System.IO.FileMode.Create;
                        facc = System.IO.FileAccess.Write;
                        fshr = System.IO.FileShare.None;
                        break;
                    case TransactStreamMode.InputOutput:
                        // OpenOrCreate keeps existing contents.
                        fmode = System.IO.FileMode.OpenOrCreate;
                        facc = System.IO.FileAccess.ReadWrite;
                        fshr = System.IO.FileShare.None;
                        break;
                    case TransactStreamMode.Append:
                        // FileMode.Append is accepted only with write-only access.
                        fmode = System.IO.FileMode.Append;
                        facc = System.IO.FileAccess.Write;
                        fshr = System.IO.FileShare.None;
                        break;
                }
            }
            DateTime start = DateTime.Now;
            bool retry = true;
            while (retry) {
                retry = false;
                try {
                    return new FileStream(path, fmode, facc, fshr);
                } catch (IOException e) {
                    // Only this one HRESULT is retried, every 10 ms while the elapsed time in
                    // minutes is below wait; any other IOException, or this one after that,
                    // is rethrown with its stack intact.
                    int errcode = Marshal.GetHRForException(e);
                    if ( errcode == -2147024864 /*ú­ã¼b¼Ì¢Ì¶¼®¬¦·éJÜÍÏ®³êÄÜ·*/) {
                        DateTime now = DateTime.Now;
                        TimeSpan ts = now - start;
                        if (ts.TotalMinutes < wait) {
                            Thread.Sleep(10);
                            retry = true;
                        }
                    }
                    if (!retry) {
                        throw;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Transact ON/OFF 
        /// </summary>
        public enum TransactStreamMode {
            InputOnly,             // 0
            OutputOnly,            // 1
            InputOutput,           // 2
            Append,                // 3
        }
    }

}
