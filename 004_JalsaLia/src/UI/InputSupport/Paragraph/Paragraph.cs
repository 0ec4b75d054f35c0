/*
 * Builds a browsable tree of document-part files and hands back the text of the chosen file.
 * ParagraphSelectorVM roots a DirectoryNode at the DocumentParts folder under the plugin base
 * path. Each DirectoryNode lists its subfolders and files when ChildNodes is first read, and each
 * FileNode reads its file as Shift-JIS on the first access to Content. Selecting a FileNode copies
 * that content into Text.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using JalsaLia.UI.Core.Util;
using System.IO;
using Microsoft.Win32;



namespace JalsaLia.UI.InputSupport.Paragraph
{
    #region ParagraphSelectorVM

    public class ParagraphSelectorVM : VMBase
    {
        /// <summary>
        /// Stays null if building the tree in the constructor threw.
        /// </summary>
        private DirectoryNode _root = null;

        /// <summary>
        /// Plain auto-property with no change notification, so bindings are not told when
        /// SelectedItem updates it.
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        public DirectoryNode Root
        {
            get
            {
                return _root;
            }
        }

        private FSNodeBase _selectedItem = null;
        public FSNodeBase SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // A DirectoryNode or a null selection makes the cast yield null, so Text is
                // cleared.
                _selectedItem = value;
                // The chosen part's content is what the dialog returns on OK.
                Text = (value as FileNode)?.Content;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Reads a string value under HKEY_LOCAL_MACHINE and returns null when the subkey is
        /// missing (regkey is null and the call throws), when the value is not a string (the cast
        /// throws), or when access fails.
        /// </summary>
        private string getRegistryValue(string path, string keyName)
        {
            string value = null;
            try
            {
                //レジストリを開く
                using (RegistryKey regkey = Registry.LocalMachine.OpenSubKey(path))
                {
                    value = (string)(regkey.GetValue(keyName));

                }
            }
            catch
            {
            }

            return value;
        }

        //　ファイル探索を行うベースパス
        private string _basePath = string.Empty;
        public ParagraphSelectorVM()
        {
            _basePath = Path.Combine(Model.PluginEnv.BASE_PATH, "DocumentParts");

            // A missing folder is the only failure the constructor passes to its caller; errors
            // while building the tree are swallowed below.
            if (!Directory.Exists(_basePath))
            {
                throw new DirectoryNotFoundException(_basePath);
            }

            try
            {
                // Depth 1 for the root, so the root and its direct subfolders start expanded.
                _root = new DirectoryNode(1, _basePath);
            }
            catch
            {
            }
        }
    }
    #endregion

    #region FSNodeBase

    /// <summary>
    /// ファイルシステムの項目を扱うノードベースクラス
    /// </summary>
    public class FSNodeBase : UI.Core.Util.VMBase
    {
        /// <summary>
        /// Child cache shared with subclasses; only DirectoryNode fills it.
        /// </summary>
        protected List<FSNodeBase> _list = new List<FSNodeBase>();

        protected string _fullpath = string.Empty;

        public FSNodeBase(string path)
        {
            _fullpath = path;
        }

        public string Icon
        {
            get;
            set;
        }
        public string Title
        {
            get;
            set;
        }

        private bool _isExpanded = true;
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public string FullPath
        {
            get
            {
                return _fullpath;
            }
        }

        /// <summary>
        /// The base returns null, so a FileNode has no child list at all rather than an empty one.
        /// </summary>
        public virtual IList<FSNodeBase> ChildNodes
        {
            get
            {
                return null;
            }
        }

    }
    #endregion

    #region DirectoryNode
    /// <summary>
    /// ディレクトリを処理する
    /// </summary>
    public class DirectoryNode : FSNodeBase
    {
        private int _depth = 0;
        public DirectoryNode(int depth, string path)
            : base(path)
        {
            _depth = depth;
            // The path must name an existing directory, otherwise DirectoryNotFoundException is
            // thrown.
            if (!System.IO.Directory.Exists(path))
            {
                throw new DirectoryNotFoundException();
            }
            DirectoryInfo dir = new DirectoryInfo(FullPath);
            // Replaces the given path with its absolute form, so a relative path is resolved
            // against the current directory.
            _fullpath = dir.FullName;
            this.Title = dir.Name;
            // For example, the root at depth 1 and its subfolders at depth 2 start expanded, while
            // a folder at depth 3 starts collapsed.
            this.IsExpanded = (_depth <= 2);
        }

        public override IList<FSNodeBase> ChildNodes
        {
            get
            {
                // An empty cache triggers a scan, so an empty folder is re-read on every access,
                // and files added after the first non-empty scan are not seen.
                if (_list.Count == 0)
                { 
                    DirectoryInfo dir = new DirectoryInfo(FullPath);
                    foreach (var item in dir.GetDirectories())
                    {
                        // Folders go in before files, each group in the order GetDirectories and
                        // GetFiles return.
                        _list.Add(new DirectoryNode(_depth + 1, item.FullName));

                    }
                    foreach (var item in dir.GetFiles())
                    {
                        _list.Add(new FileNode(item.FullName));
                    }
                }
                return _list;
            }
        }
    }
    #endregion

    #region FileNode
    /// <summary>
    /// ファイルを扱う
    /// </summary>
    public class FileNode : FSNodeBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path"></param>
        public FileNode(string path)
            : base(path)
        {
            if (!System.IO.File.Exists(path))
            {
                throw new System.IO.FileNotFoundException();
            }

            FileInfo fi = new FileInfo(path);
            _fullpath = fi.FullName;
            // The title drops the extension; "greeting.txt" shows as "greeting".
            Title = Path.GetFileNameWithoutExtension(fi.FullName);
        }

        private string _content = null;
        public string Content
        {
            get
            {
                // Null means either not loaded yet or the last read failed, so a failed read is
                // retried on the next access.
                if (_content == null)
                {
                    if (!File.Exists(_fullpath))
                        return null;
                    try
                    {
                        // The file is decoded as Shift-JIS whatever its actual encoding.
                        using (TextReader sr = new StreamReader(File.OpenRead(_fullpath), Encoding.GetEncoding("Shift-JIS")))
                        {
                            _content = sr.ReadToEnd();
                        }
                    }
                    catch
                    {
                    }
                }
                return _content;
            }
        }
    }

    #endregion
}
