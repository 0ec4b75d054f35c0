/*
 * Loads style definitions and default style names for each domain once, when Instance is first
 * used, and then answers lookups from memory. The constructor groups definition rows by domain
 * into StyleSets and builds the default map from the built-in table plus the XML file. GetStyle
 * and GetDefaultStyle call each other: a blank style name resolves to the default, and a
 * configured default counts only if GetStyle finds it. SaveDefaultStyleSetting writes the merged
 * defaults back to the XML file and swaps them into memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using TalbeRel;

namespace JalsaLia.Model.Style
{
    /// <summary>
    /// スタイル定義と既定スタイルを提供する
    /// BASE_PATH\Style\StyleDefinition.txt（G2リスト、1行1スタイル：domain= name= body= repeat=）
    /// BASE_PATH\Style\DefaultStyle.xml（KVBag XML、ドメイン → スタイル名）
    /// </summary>
    [ComVisible(false)]
    public class StyleFactory
    {
        private static StyleFactory _instance = null;

        /// <summary>
        /// インスタンス
        /// </summary>
        public static StyleFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StyleFactory();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 組込みの既定スタイル
        /// StyleUtility の書式は未知のスタイルを既定スタイルで呼び直すので、ここは必ず各 switch にある名前
        /// </summary>
        private static readonly Dictionary<string, string> _systemDefault = new Dictionary<string, string>()
        {
            { "日付", "和暦" },
            { "時刻", "午前午後" },
            { "金額", "全角カンマ" },
            { "数値", "全角" },
            { "番号", "全角" },
            { "郵便番号", "全角" }
        };

        /// <summary>
        /// Maps each domain to its styles; rows without a domain are grouped under the empty
        /// string.
        /// </summary>
        private Dictionary<string, StyleSet> _styleMap = new Dictionary<string, StyleSet>();

        private IKVBag _defaultStyle = new KVBag();

        private StyleFactory()
        {
            // スタイル定義
            KVBagList list = KVBagListUtility.FromG2File(definitionPath);
            // Without a definition file the map stays empty, and every GetStyleSet and GetStyle
            // call returns null.
            if (list != null)
            {
                foreach (IKVBag kvb in list)
                {
                    string domain = kvb["domain"] ?? string.Empty;
                    if (_styleMap.ContainsKey(domain) == false)
                    {
                        _styleMap.Add(domain, new StyleSet());
                    }
                    StyleContent sc = new StyleContent();
                    sc.Name = kvb["name"] ?? string.Empty;
                    sc.Body = kvb["body"] ?? string.Empty;
                    sc.RepeatChar = kvb["repeat"] ?? string.Empty;
                    // A later row with the same domain and name replaces the earlier definition.
                    _styleMap[domain][sc.Name] = sc;
                }
            }

            // 既定スタイル（組込みの上に設定ファイルを重ねる）
            foreach (KeyValuePair<string, string> kvp in _systemDefault)
            {
                _defaultStyle.SetValue(kvp.Key, kvp.Value);
            }
            // If the XML file is missing, only the built-in names written above remain.
            IKVBag setting = KVBag.LoadXmlFile(defaultStylePath);
            if (setting != null)
            {
                _defaultStyle.AddFrom(setting);
            }
        }

        private static string definitionPath
        {
            get { return Path.Combine(PluginEnv.BASE_PATH, "Style", "StyleDefinition.txt"); }
        }

        private static string defaultStylePath
        {
            get { return Path.Combine(PluginEnv.BASE_PATH, "Style", "DefaultStyle.xml"); }
        }

        /// <summary>
        /// 既定スタイル（ドメイン → スタイル名）
        /// </summary>
        public IKVBag DefaultStyle
        {
            get
            {
                return _defaultStyle;
            }
        }

        /// <summary>
        /// ドメインの既定スタイル名
        /// 設定がない、またはスタイル一覧にない名前の時は組込みの既定（システムドメイン以外は空）
        /// </summary>
        public string GetDefaultStyle(string domain)
        {
            string style = _defaultStyle[domain ?? string.Empty];
            // GetStyle is called here with a non-blank name, so it does not call back into this
            // method and the mutual recursion stops. Example: 日付 configured with an undefined name
            // falls back to 和暦, and an unknown domain gives "".
            if (StringUtility.IsBlank(style) || this.GetStyle(domain, style) == null)
            {
                // A null domain skips the table and gives "". The built-in name is returned
                // without checking the StyleSet for it.
                if (domain == null || _systemDefault.TryGetValue(domain, out style) == false)
                {
                    style = string.Empty;
                }
            }
            return style;
        }

        /// <summary>
        /// スタイル定義を取得する（空のスタイル名は既定スタイル、見つからなければ null）
        /// </summary>
        public StyleContent GetStyle(string domain, string style)
        {
            StyleSet ss = this.GetStyleSet(domain);
            if (ss == null)
            {
                return null;
            }
            // When no default resolves, name is "", which matches only a definition row that had
            // no name.
            string name = StringUtility.IsBlank(style) ? this.GetDefaultStyle(domain) : style;
            StyleContent result = null;
            ss.TryGetValue(name, out result);
            return result;
        }

        /// <summary>
        /// ドメインのスタイル一覧を取得する（なければ null）
        /// </summary>
        public StyleSet GetStyleSet(string domain)
        {
            StyleSet result = null;
            _styleMap.TryGetValue(domain ?? string.Empty, out result);
            return result;
        }

        /// <summary>
        /// 既定スタイルを保存する
        /// </summary>
        public bool SaveDefaultStyleSetting(IKVBag setting)
        {
            if (setting == null)
            {
                return false;
            }
            // The merged copy holds the current defaults plus the new setting, so the saved file
            // also contains the built-in entries.
            IKVBag kvb = new KVBag();
            kvb.AddFrom(_defaultStyle);
            kvb.AddFrom(setting);
            if (KVBag.SaveXmlFile(defaultStylePath, kvb) == false)
            {
                return false;
            }
            // The in-memory defaults change only after the file is written; a failed save leaves
            // them as they were.
            _defaultStyle = kvb;
            return true;
        }
    }
}
