/*
 * Loads a document's variable data from the folder of the given document path. 変数一覧.xml serves as
 * the main lookup document, and the Index file, in G2 format, has keys that name sheet XML files
 * and values that are G2 strings describing each sheet. Each sheet's XmlDocument goes into
 * _referenceMap and its description into _indexMap, under the same canonical key. _currentSheet
 * names the selected sheet, whose document is searched when a variable is not found in the main
 * document. Lookups and edits ask the user to choose a sheet through the SheetSelector dialog when
 * none is selected yet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using TalbeRel;
using JalsaLia.Model;
using JalsaLia.Model.Style;
using JalsaLia.UI.InputSupport;
using JalsaLia.UI.InputSupport.SheetSelector;
using System.Runtime.InteropServices;

namespace JalsaLia.UI.ValnoTo
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(false)]
    public class DocumentDataSource : IDocumentDataSource
    {
        /// <summary>
        /// Stays null when 変数一覧.xml does not exist; EnumNode then returns null and GetValue moves
        /// on to the sheet search.
        /// </summary>
        private XmlDocument _xmlMain = null;
        /// <summary>
        /// Holds the sheet name as set here or returned by the dialog; it is always canonicalized
        /// before any map lookup.
        /// </summary>
        private string _currentSheet = string.Empty;
        /// <summary>
        /// Both maps use StringUtility.Cannonicate of the Index keys, so one key finds both a
        /// sheet's document and its description.
        /// </summary>
        private Dictionary<string, XmlDocument> _referenceMap = new Dictionary<string, XmlDocument>();
        private Dictionary<string, IKVBag> _indexMap = new Dictionary<string, IKVBag>();

        /// <summary>
        /// キー文字列（文書パス）
        /// </summary>
        private string _keyString = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="keyString">
        /// 呼び出し時キー
        /// ファイルのパス（ファイル名まで指定された物）
        /// </param>
        public DocumentDataSource(string keyString)
        {
            // keyString must be a full file path; only its directory is used to find the companion
            // files.
            string dir = Path.GetDirectoryName(keyString);

            _keyString = keyString;

            // 呼び出しドキュメントと同じパスの
            // …変数一覧.xml をメインとする
            string path = Path.Combine(dir, @"変数一覧.xml");
            if (File.Exists(path))
            {
                _xmlMain = new XmlDocument();
                _xmlMain.Load(path);
            }

            // …Index があったら、インデックスに登録
            path = Path.Combine(dir, @"Index");
            // FromG2File returns null when there is no Index file, which leaves both maps empty.
            // The whole file is parsed as one bag, so each sheet's nested G2 string is one value.
            IKVBag indexFile = KVBagUtility.FromG2File(path);
            if (indexFile != null)
            {
                // いったんクリア
                _indexMap.Clear();
                foreach (KeyValuePair<string, string> kvp in indexFile)
                {
                    IKVBag entry = KVBagUtility.FromG2String(kvp.Value);
                    // A blank description parses to null, and that sheet goes into neither map.
                    if (entry != null)
                    {
                        string key = StringUtility.Cannonicate(kvp.Key);
                        // Dictionary.Add throws if two Index keys canonicalize to the same key,
                        // and XmlDocument.Load throws if the sheet file cannot be loaded; either
                        // failure leaves the constructor.
                        _indexMap.Add(key, entry);
                        // 該当のドキュメントを登録しておく
                        path = Path.Combine(dir, kvp.Key);
                        XmlDocument xDoc = new XmlDocument();
                        xDoc.Load(path);
                        _referenceMap.Add(key, xDoc);
                    }
                }
            }

            // Exactly one sheet becomes current without asking; with zero or several sheets,
            // SelectSheet shows the selection dialog.
            if (_referenceMap.Count == 1)
            {
                // 一個しかない場合は…
                foreach (string sName in _referenceMap.Keys)
                {
                    _currentSheet = sName;
                    break;
                }
            }
            else
            {
                // 複数個ある場合、選択部を表示(キャンセルも不正な選択とみなす)
                this.SelectSheet();
            }

        }

        public string KeyString
        {
            get
            {
                return _keyString;
            }
        }

        public XmlDocument MainNode
        {
            get
            {
                return _xmlMain;
            }
        }

        public XmlDocument ReferenceNode
        {
            get
            {
                // Returns null until a sheet is selected, or when the selected name is not a
                // loaded key.
                return this.getCurrentSheet();
            }
        }

        public IDictionary<String, IKVBag> IndexMap
        {
            get
            {
                return _indexMap;
            }
        }

        public IKVBag SelectedSheetInfo
        {
            get
            {
                // Returns the selected sheet's Index description, or null when no sheet is
                // selected or its key is unknown.
                if (StringUtility.IsBlank(_currentSheet))
                {
                    return null;
                }
                string key = StringUtility.Cannonicate(_currentSheet);
                if (_indexMap.ContainsKey(key) == false)
                {
                    return null;
                }
                return _indexMap[key];
            }
        }

        public string SelectedSheetSummary
        {
            get
            {
                IKVBag resultSet = this.SelectedSheetInfo;

                // 確認
                if (resultSet == null)
                {
                    return string.Empty;
                }

                // 選択されたシートの要約情報を表示
                SheetContext sheetContext = new SheetContext(resultSet);
                if (sheetContext == null)
                {
                    return string.Empty;
                }

                // The summary is built by SheetContext from the selected sheet's description.
                return sheetContext.Summary;
            }
        }

        public bool GetValue(string hensuuBody, string hensuuStyle, out string result)
        {
            bool askFlag = false;
            result = string.Empty;

            // The main document is searched first; only a null or empty result leads to the sheet
            // search below.
            IList<XmlNode> nodes = HensuuUtility.EnumNode(hensuuBody, _xmlMain);
            if (nodes == null)
            {
                askFlag = true;
            }
            else if (nodes.Count == 0)
            {
                askFlag = true;
            }

            if (askFlag)
            {
                // 失敗した場合、ドキュメントシートを走査
                if (StringUtility.IsBlank(_currentSheet))
                {
                    // シートが選択されていない場合
                    if (this.SelectSheet() == false)
                    {
                        // A cancelled sheet choice ends with false and an empty result.
                        return false;
                    }
                }

                XmlDocument xDoc = this.getCurrentSheet();
                // If the selected name is not in _referenceMap, xDoc is null, EnumNode returns
                // null, and the check below fails.
                nodes = HensuuUtility.EnumNode(hensuuBody, xDoc);
            }

            // Exactly one node must match; two or more matches count as failure. That includes
            // matches in the main document, which then fail here without the sheet being searched.
            if (nodes == null || nodes.Count != 1)
            {
                return false;
            }

            string value = string.Empty;
            // StyleUtility.EvalNodeCollection turns the node into text using the style part, and
            // its false is passed on.
            if (StyleUtility.EvalNodeCollection(nodes, hensuuStyle, out value) == false)
            {
                return false;
            }

            result = value;

            return true;
        }

        public bool EditValue(string hensuuBody, string hensuuStyle, out string result)
        {
            result = string.Empty;

            if (StringUtility.IsBlank(_currentSheet))
            {
            // シートが選択されていない場合
                if (this.SelectSheet() == false)
                {
                    return false;
                }
            }
        
            // ダイアログ表示
            string behaveResult = string.Empty;
            // The node selector opens with the variable's body and style filled in; its result
            // string is returned as it is.
            if (popupNodeDialog(hensuuBody, hensuuStyle, out behaveResult) == false)
            {
                return false;
            }

            result = behaveResult;
            return true;
        }

        /// <summary>
        /// 値を選択
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool SelectValue(out string result)
        {
            result = string.Empty;

            if (StringUtility.IsBlank(_currentSheet))
            {
                // シートが選択されていない場合
                if (this.SelectSheet() == false)
                {
                    return false;
                }
            }

            // ダイアログ表示
            string behaveResult = string.Empty;
            // The same dialog opens with nothing filled in, for picking a variable freely.
            if (popupNodeDialog(string.Empty, string.Empty, out behaveResult) == false)
            {
                return false;
            }

            result = behaveResult;
            return true;
        }

        private XmlDocument getCurrentSheet()
        {
            if (StringUtility.IsBlank(_currentSheet))
            {
                return null;
            }
            // The key is canonicalized the same way as in the constructor, so it matches the
            // stored keys.
            string key = StringUtility.Cannonicate(_currentSheet);
            if (_referenceMap.ContainsKey(key) == false)
            {
                return null;
            }
            return _referenceMap[key];
        }

        private bool popupNodeDialog(string hensuuBody, string hensuuStyle, out string result)
        {
            result = string.Empty;
            // 編集
            // Passing this lets the dialog read the loaded sheets and index through
            // IDocumentDataSource.
            IAPIStringResult behaveResult = InputSupportManager.PopupDialog(InputSupportType.NodeSelector, hensuuBody, hensuuStyle, this);
            // A failed or cancelled dialog leaves result empty and returns false.
            if (behaveResult.Succeeded == false)
            {
                return false;
            }
            result = behaveResult.Result;
            
            return true;
        }

        /// <summary>
        /// シートを選択する
        /// </summary>
        /// <returns></returns>
        public bool SelectSheet()
        {
            // 戻り値
            bool result = false;

            // Xml名
            IKVBag resultSet = new KVBag();
            if (this._indexMap == null)
            {
                return false;
            }
            if (this._indexMap.Count == 1)
            {
                // シートが一つだけの場合はそのシートに設定
                foreach (KeyValuePair<string, IKVBag> kvp in this._indexMap)
                {
                    resultSet.SetValue("r", kvp.Value["XMLFileName"]);
                    result = true;
                    break;
                }
            }
            else
            {
                // 選択ダイアログを表示
                IAPIStringResult behaveResult = InputSupportManager.PopupDialog(InputSupportType.SheetSelector, "", "", this);
                if (behaveResult.Succeeded)
                {
                    _currentSheet = behaveResult.Result;
                    result = true;
                }

            }
            return result;
        }

    }
}
