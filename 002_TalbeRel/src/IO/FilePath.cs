/*
 * Wraps one file-system path string and answers questions about it, opens streams on it, and
 * copies, moves or deletes what it names. Nearly every operation goes through AbsoluteFile, which
 * resolves the stored path against the current directory each time it is called, so existence
 * checks, streams and copies all act on that fresh result. Write helpers such as
 * CreateOutputStream, CopyFileToDir and CopyFile first create missing parent directories through
 * ParentFile and MakeDirs. Delete chooses between deleting a file and the recursive
 * HardDirectoryDelete by checking IsDirectory and IsFile. The static members are plain lookups of
 * system and user folders.
 */
using System;
using System.Text;
using System.IO;

namespace TalbeRel.IO
{
    /// <summary>
    /// ファイル名クラス
    ///     ファイル名の取扱いを定義する。
    /// </summary>
    public class FilePath : IEquatable<FilePath>
    {
        /// <summary>
        /// Stored as given, apart from one trailing backslash (not a drive root's) stripped by the
        /// string constructor; relative paths resolve against the current directory each time
        /// AbsoluteFile is read, so a later change of current directory changes what this instance
        /// points at.
        /// </summary>
        private string mPath;

        /// <summary>
        /// ファイルパスとファイルを結合する。
        /// </summary>
        /// <param name="parentPath">親のファイルパスを指定する。</param>
        /// <param name="childPath">子のファイル名を指定する。ディレクトリの場合はdir名を略式に指定し末尾に\マークをつける。</param>
        /// <returns></returns>
        public static string CombinePath(string parentPath, string childPath)
        {
            // Path.Combine returns childPath alone when it is rooted, so combining "C:\a" with
            // "D:\b" gives "D:\b"; a trailing backslash in childPath is kept.
            return Path.Combine(parentPath, childPath);
        }

        /// <summary>
        /// テンポラリファイルのFilePathを取得する。
        /// </summary>
        /// <returns>テンポラリファイルの新規FilePath</returns>
        public static FilePath GetTempFilePath()
        {
            // Path.GetTempFileName creates an empty file with a unique name before returning it,
            // so the returned path already exists on disk and is left for the caller to remove.
            string name = System.IO.Path.GetTempFileName();
            return new FilePath(name);
        }

        /// <summary>
        /// ユーザのローカルテンポラリディレクトリを取得する。
        /// </summary>
        public static string WinTempDir
        {
            get { return Path.GetTempPath(); }
        }

        /// <summary>
        /// OSのシステムドライブルートパスを取得する
        /// </summary>
        public static string WinSysDriveRoot
        {
            // Takes the root of the system directory, for example "C:\" when that directory is on
            // drive C.
            get
            {
                // システムドライブ名を取得する
                return Path.GetPathRoot(Environment.SystemDirectory);
            }
        }

        /// <summary>
        /// 親ディレクトリを取得する。
        /// </summary>
        /// <param name="path">渡すパス</param>
        /// <returns>取得できない場合はnull</returns>
        public static string GetParentDirectory(string path)
        {
            // Path.GetDirectoryName gives null for a root such as "C:\" and an empty string for a
            // bare name such as "a.txt".
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// OSのユーザー共通のアプリケーションデータルートパスを取得する
        /// </summary>
        public static string WinUserAppDataRoot
        {
            get
            {
                // アプリケーションデータフォルダ:フィールドは内部で自動に行ってくれるので問題ないはず
                // 環境変数AppDataが存在 Windows7で%AppData%=C:\Users\{ユーザ名}\AppData\Roamingを取得できる 
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
        }

        /// <summary>
        /// OSのSystemディレクトリを取得する
        /// </summary>
        public static string WinSysDir
        {
            get
            {
                // システムフォルダ:フィールドは内部で自動に行ってくれるので問題ないはず
                // 決してOSドライブ内には限定できない
                return Environment.GetFolderPath(Environment.SpecialFolder.System);
            }
        }

        /// <summary>
        /// プログラムフォルダのパスを取得する。
        /// </summary>
        public static string WinProgramFilesDir
        {
            get
            {
                // プログラムフォルダ:フィールドは内部で自動に行ってくれるので問題ないはず
                return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
        }

        /// <summary>
        /// ユーザーフォルダ(マイドキュメント)を取得する
        /// </summary>
        public static string MyDocuments
        {
            get { 
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// デスクトップフォルダを取得する。
        /// </summary>
        public static string Desktop
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }
        }

        /// <summary>
        /// ユーザフォルダの親フォルダ
        /// </summary>
        public static string UserRootDir
        {
            get { return GetParentDirectory(MyDocuments); }
        }

        /// <summary>
        /// カレントディレクトリを取得する
        /// </summary>
        public static string CurrentDirectory
        {
            get
            {
                // Read on every access, so it reflects any later change of current directory in
                // the process.
                return Environment.CurrentDirectory;
            }
        }

        //----
        /// <summary>
        /// パス名からインスタンス化する
        /// </summary>
        /// <param name="pathname"></param>
        public FilePath(string pathname)
        {
            // Only one trailing backslash is removed, so "C:\dir\\" keeps one backslash; a bare
            // drive root such as "C:\" keeps its backslash, since "C:" would mean the current
            // directory on that drive.
            if (pathname == null) throw new ArgumentNullException();

            // \で終わる場合は取り除く。（ドライブのルートは除く）
            if (pathname.EndsWith("\\") && !pathname.EndsWith(":\\"))
            {
                mPath = pathname.Substring(0, pathname.Length - 1);
            }
            else
            {
                mPath = pathname;
            }
        }

        /// <summary>
        /// 親パス名と子パス名（親が存在しない場合はファルートが指定された）
        /// からインスタンス化する
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        public FilePath(string parent, string child)
        {
            // Unlike the single-string constructor, this one does not strip a trailing backslash
            // from the combined result.
            if (child == null) throw new ArgumentNullException();
            if (parent != null)
            {
                // An empty parent ties the child to the current directory at construction, so the
                // stored path is absolute and later directory changes do not move it; a null
                // parent keeps the child as given, possibly relative.
                if (parent.Equals(""))
                {
                    // 親パスが空の場合は、カレントディレクトリと結合する。
                    mPath = Path.Combine(Directory.GetCurrentDirectory(), child);
                }
                else
                {
                    // 親パスと子パスを結合する
                    mPath = Path.Combine(parent, child);
                }
            }
            else
            {
                mPath = child;
            }
        }

        /// <summary>
        /// 親のFilePathインスタンスとパス名からインスタンス化する。
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        public FilePath(FilePath parent, string child)
        {
            // The parent is resolved to an absolute path here, so the result stays fixed even if
            // the parent was relative; a rooted child replaces the parent entirely, as
            // Path.Combine does.
            mPath = Path.Combine(parent.AbsoluteFile, child);
        }

        /// <summary>
        /// Uriからインスタンス化する
        /// </summary>
        /// <param name="uri"></param>
        public FilePath(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException();
            if (!uri.IsFile)
            {
                throw new ArgumentException("fileスキームではない");
            }
            // LocalPath gives the unescaped local form, so a URI containing "%20" yields a path
            // with a space.
            mPath = uri.LocalPath;
        }

        /// <summary>
        /// ファイルパスの内容が等しいかを判定する。
        /// ファイルパスはAbsolute pathへ変換されたうえで判定する。
        /// 大文字と小文字は区別しない。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(FilePath other)
        {
            if (other == null) return false;

            // Compares full paths ignoring case, so "a.txt" and "C:\cur\A.TXT" are equal when the
            // current directory is C:\cur; GetHashCode hashes the same way, so hashing collections
            // group equal paths.
            return AbsoluteFile.Equals(other.AbsoluteFile,
                StringComparison.OrdinalIgnoreCase); //大文字小文字同一視
        }

        /// <summary>
        /// Equalsと同じく、絶対パスを大文字小文字同一視でハッシュする。
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(AbsoluteFile);
        }

        /// <summary>
        /// Uriインスタンスを生成する
        /// </summary>
        /// <returns></returns>
        public Uri ToUri()
        {
            // Uses the stored string rather than AbsoluteFile, and the Uri constructor accepts
            // only absolute forms, so the stored path must be absolute here or UriFormatException
            // is thrown.
            return new Uri(mPath);
        }

        /// <summary>
        /// 当ファイルにスコープしたインプットストリームを返す。
        /// </summary>
        /// <returns></returns>
        public Stream GetInputStream()
        {
            // FileMode.Open throws when the file is missing; FileShare.Read lets others read but
            // not write while the stream is open, and the caller must dispose the stream.
            return new FileStream(AbsoluteFile,
                FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// 当ファイルにスコープしたSJISTextReaderを返す
        /// </summary>
        /// <returns></returns>
        public TextReader GetInputTextReaderSJIS()
        {
            // Code page 932 is Shift_JIS, matching the method name; disposing the reader also
            // closes the file stream it wraps.
            return new StreamReader(GetInputStream(), Encoding.GetEncoding(932));
        }

        /// <summary>
        /// 当ファイルにスコープしたアウトプットストリームを返す。
        /// </summary>
        /// <returns></returns>
        public Stream CreateOutputStream()
        {
            // もし親ディレクトリがないときは作成する
            FilePath parent = ParentFile;
            // Only a missing parent directory is created; ParentFile is null for a bare name, and
            // the file then goes in the current directory.
            if (parent != null && !parent.IsDirectory)
            {
                parent.MakeDirs();
            }

            // FileMode.Create truncates an existing file; FileShare.Write lets other writers open
            // the file at the same time, but not readers.
            return new FileStream(AbsoluteFile,
                FileMode.Create, FileAccess.Write, FileShare.Write);
        }

        /// <summary>
        /// 当ファイルにスコープしたアウトプットSJISTextWriterを返す
        /// </summary>
        /// <returns></returns>
        public TextWriter CreateOutputTextWriterSJIS()
        {
            return new StreamWriter(CreateOutputStream(), Encoding.GetEncoding(932));
        }

        /// <summary>
        /// 当ファイルに対して「閉じるとき削除」オプション機能を付加したストリームを返す。
        /// </summary>
        /// <returns></returns>
        public Stream OpenDeleteOnClose()
        {
            int bufferSize = 4096;
            // OpenOrCreate opens the file or creates it, FileShare.None locks out every other
            // handle, and DeleteOnClose removes the file when the last handle closes, whether or
            // not it existed before.
            return new FileStream(AbsoluteFile,
                                      FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None,
                                      bufferSize, FileOptions.DeleteOnClose);
        }

        /// <summary>
        /// FilePathを文字列で取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the stored path, which may be relative, not the absolute form that Equals
            // uses.
            return mPath;
        }

        /// <summary>
        /// 親を文字列で取得する。
        /// </summary>
        public string Parent
        {
            get
            {
                // Works on the stored path, so "a.txt" gives an empty string and a root gives
                // null, whereas ParentFile turns both into null.
                return Path.GetDirectoryName(mPath);
            }
        }

        /// <summary>
        /// 親FilePathを取得する
        /// </summary>
        public FilePath ParentFile
        {
            get
            {
                string par = Path.GetDirectoryName(mPath);
                // Null stops callers such as CreateOutputStream from creating directories, both
                // for a root and for a bare file name.
                if (string.IsNullOrEmpty(par))
                {
                    return null;
                }

                return new FilePath(par);
            }
        }

        /// <summary>
        /// 絶対パスを取得。
        /// </summary>
        public string AbsoluteFile
        {
            get
            {
                // Recomputed on every read; Path.GetFullPath also resolves "." and ".." segments,
                // so "d\..\a.txt" under "C:\cur" becomes "C:\cur\a.txt".
                return Path.GetFullPath(mPath);
            }
        }

        /// <summary>
        /// 当インスタンスがファイルであればファイル削除、ディレクトリの場合はディレクトリ配下も含め削除する。
        /// </summary>
        public void Delete()
        {
            // A path that exists as neither a file nor a directory is left alone, with no error.
            if (IsDirectory)
            {
                DeleteDirs();
            }
            else if (IsFile)
            {
                DeleteFile();
            }
        }

        /// <summary>
        /// 当インスタンスがファイルであることを確認し削除を行う。
        /// </summary>
        public void DeleteFile()
        {
            // File.Delete does not throw when the file is already gone.
            File.Delete(AbsoluteFile);
        }

        /// <summary>
        /// 当インスタンスがディレクトリであることを確認して削除を行う。
        /// </summary>
        public void DeleteDirs()
        {
            if (!IsDirectory)
            {
                return;
            }

            HardDirectoryDelete(AbsoluteFile);
        }

        /// <summary>
        /// 当インスタンスのファイルの内容をすべて読む
        /// </summary>
        /// <returns></returns>
        public byte[] ReadAllBytes()
        {
            // Loads the whole file into memory in one call.
            return File.ReadAllBytes(AbsoluteFile);
        }

        /// <summary>
        /// 当インスタンスがディレクトリかを判定する。
        /// 存在しない場合はファイルと判断される。
        /// </summary>
        public bool IsDirectory
        {
            // False both for a missing path and for an existing file.
            get { return System.IO.Directory.Exists(AbsoluteFile); }
        }

        /// <summary>
        /// 当インスタンスがファイルかを判定する。
        /// files that exist as directories return false.
        /// </summary>
        public bool IsFile
        {
            get
            {
                // True only for something that exists and is not a directory.
                if (IsExists && !IsDirectory)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 当インスタンスが存在するかを判定する。
        /// </summary>
        public bool IsExists
        {
            get
            {
                // File.Exists is false for directories, so a second check catches them.
                bool exist = File.Exists(AbsoluteFile); // ファイルの存在
                if (exist)
                {
                    return exist;
                }
                return System.IO.Directory.Exists(AbsoluteFile);// フォルダの存在
            }
        }

        /// <summary>
        /// ディレクトリ配下のファイルリストを取得する。
        /// </summary>
        /// <returns></returns>
        public string[] GetFileList()
        {
            // Directory.GetFiles throws when the path is not an existing directory; it lists only
            // direct children, and each is returned without its directory part, so "C:\d\a.txt"
            // comes back as "a.txt".
            string[] filePathArray = System.IO.Directory.GetFiles(AbsoluteFile);
            if (filePathArray.Length < 1)
            {
                return new string[0];
            }

            string[] fileArray = new string[filePathArray.Length];
            for (int i = 0; i < filePathArray.Length; i++)
            {
                fileArray[i] = Path.GetFileName(filePathArray[i]);
            }

            return fileArray;
        }

        /// <summary>
        /// ディレクトリ配下のサブディレクトリリストを取得する。
        /// </summary>
        /// <returns></returns>
        public string[] GetSubDirectoryList()
        {
            // Lists only immediate subdirectories, by name alone.
            string[] dirPathArray = System.IO.Directory.GetDirectories(AbsoluteFile);

            if (dirPathArray.Length < 1)
            {
                return new string[0];
            }

            string[] dirArray = new string[dirPathArray.Length];
            for (int i = 0; i < dirPathArray.Length; i++)
            {
                dirArray[i] = Path.GetFileName(dirPathArray[i]);
            }

            return dirArray;
        }

        /// <summary>
        /// 当インスタンスのパスにディレクトリを作成する。
        /// 成功したならば真
        /// すでに存在していても真
        /// 失敗したならば偽
        /// </summary>
        public bool MakeDirs()
        {
            try
            {
                // An existing directory gives true without any work; Directory.CreateDirectory
                // also creates every missing ancestor.
                if (!IsDirectory)
                {
                    Directory.CreateDirectory(AbsoluteFile);
                }
                return true;
            }
            catch
            {
                // Any failure, such as missing permission or a file already occupying the path,
                // becomes false.
                return false;
            }
        }

        /// <summary>
        /// Deletes a directory tree after resetting attributes to Normal, so read-only entries do
        /// not block removal. Recursion handles each child directory first, resetting its files and
        /// deleting it, before the parent's Delete(true) runs. A source that no longer exists
        /// returns quietly.
        /// </summary>
        private void HardDirectoryDelete(string source)
        {
            try
            {
                if (!Directory.Exists(source)) return;

                // Setting Normal clears flags such as ReadOnly on the directory itself before
                // anything is removed.
                var directory = new DirectoryInfo(source) { Attributes = FileAttributes.Normal };

                FileInfo[] childFileArray = directory.GetFiles();

                foreach (FileInfo item in childFileArray)
                {
                    item.Attributes = FileAttributes.Normal;
                }

                // Delete the child directories
                foreach (DirectoryInfo childDirectory in directory.GetDirectories())
                {
                    HardDirectoryDelete(Path.Combine(source, childDirectory.Name));
                }
                directory.Delete(true);

            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// ファイル名を切出す
        /// </summary>
        public string FileName
        {
            get
            {
                // Taken from the absolute path, so a relative "sub\a.txt" gives "a.txt".
                return Path.GetFileName(AbsoluteFile);
            }
        }

        /// <summary>
        /// 当インスタンスのファイルを他ディレクトリへコピーする。
        /// </summary>
        /// <param name="destDir">コピー先ディレクトリ</param>
        /// <param name="overwrite">上書きを許可フラグ</param>
        public void CopyFileToDir(string destDir, bool overwrite)
        {
            // Only an existing file can be copied; anything else throws a bare Exception with no
            // message.
            if (!IsFile)
            {
                throw new Exception();
            }
            FilePath destDirPath = new FilePath(destDir);
            if (!destDirPath.IsDirectory)
            {
                destDirPath.MakeDirs();
            }

            // Keeps the source file name; with overwrite false, File.Copy throws if that name
            // already exists in the destination.
            FilePath destFile = new FilePath(destDirPath, this.FileName);
            System.IO.File.Copy(this.AbsoluteFile, destFile.AbsoluteFile, overwrite);
        }

        /// <summary>
        /// 当インスタンスのファイルを他ファイルへコピーする。
        /// </summary>
        /// <param name="destFile">コピー先ファイル名</param>
        /// <param name="overwrite">上書きを許可フラグ</param>
        public void CopyFile(string destFile, bool overwrite)
        {
            if (!IsFile)
            {
                throw new System.Exception();
            }

            // 必要に応じて親ディレクトリを作成する
            FilePath target = new FilePath(destFile);
            FilePath targetParent = target.ParentFile;
            // Creates the destination's missing parent directories, so a copy into a new folder
            // path can succeed.
            if (targetParent != null && !targetParent.IsDirectory)
            {
                targetParent.MakeDirs();
            }

            System.IO.File.Copy(AbsoluteFile, target.AbsoluteFile, overwrite);
        }

        /// <summary>
        /// 自分を目的ディレクトリに移動できればそれを行い真を返す。
        /// 自分が存在しなければ偽を返す。
        /// 目的が既に存在していれば原則的に失敗する。
        /// </summary>
        /// <param name="dest"></param>
        /// <returns></returns>
        public bool RenameTo(FilePath dest)
        {
            // 存在しなかったら終了
            if (!IsExists)
            {
                // A missing source gives false; a move that fails, for example because the
                // destination exists, throws rather than returning false.
                return false;
            }

            if (IsDirectory)
            {
                // ディレクトリの場合
                System.IO.Directory.Move(AbsoluteFile, dest.AbsoluteFile);
            }
            else
            {
                // ファイルの場合
                System.IO.File.Move(AbsoluteFile, dest.AbsoluteFile); // ファイルの移動
                return true;
            }

            return true;
        }

        /// <summary>
        /// ファイルの最終更新日を取得・設定する。
        /// 取得に失敗した時はnullを返す。
        /// 設定は失敗しても例外は投げない。
        /// </summary>
        public DateTime? LastModified
        {
            get
            {
                try
                {
                    // Only an existing file reports a time; directories, missing paths and any
                    // exception all give null.
                    if (IsFile)
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(AbsoluteFile);
                        // LastWriteTime is in local time.
                        return fi.LastWriteTime;
                    }

                    // 対象がなければnullを返す
                    return null;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                try
                {
                    // A null value, or a path that is not an existing file, is ignored, and errors
                    // while setting are swallowed.
                    if (value.HasValue && IsFile)
                    {
                        // 値がある場合はそれを対象に設定する
                        System.IO.FileInfo fi = new System.IO.FileInfo(AbsoluteFile);
                        fi.LastWriteTime = value.Value;
                    }
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// 移動処理のためのテンポラリファイルパスを作成する。
        /// 存在しないパスが見つかればそれを返し、見つからない場合は例外を発する。
        /// </summary>
        /// <returns>テンポラリファイル名</returns>
        public FilePath MakeFamilyTempFilePath()
        {
            string basePath = AbsoluteFile; // 元にされるファイルの絶対パス
            // Tries the suffixes .tmp0 through .tmp9999 in order and returns the first unused
            // name, for example "C:\d\a.txt.tmp0" for "C:\d\a.txt"; nothing is created, so the
            // name is only known to be free at the moment it was checked.
            for (int i = 0; i < 10000; i++)
            {
                string temp = basePath + ".tmp" + i; // ファイルの絶対名を取得して
                FilePath tempPath = new FilePath(temp);  // ファイルのテンポラリパス名作成

                if (!tempPath.IsExists)
                {
                    // 現時点で存在しなければテンポラリファイルのパスを返す
                    return tempPath;
                }
            }

            // テンポラリファイル名が決まらなかったら例外を投げる。
            string msg = AbsoluteFile + "に対するテンポラリファイル名が作成できません";
            throw new ApplicationException(msg);
        }

        /// <summary>
        /// ファイルサイズを取得する。
        /// ファイルが無い場合は-1を返す。
        /// </summary>
        public long Length
        {
            get
            {
                try
                {
                    // FileInfo.Length throws for a missing file or a directory, and the catch
                    // turns that into -1.
                    System.IO.FileInfo fi = new System.IO.FileInfo(AbsoluteFile);
                    return fi.Length;
                }
                catch
                {
                    return -1;
                }
            }
        }
    }
}
