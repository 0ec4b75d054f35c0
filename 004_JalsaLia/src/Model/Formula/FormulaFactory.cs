/*
 * Reads formula definitions from text files in the Formula folder under the plugin path.
 * EnumFormula lists them by loading each file through LoadFormula and taking its title.
 * LoadFormula turns the first row into the header settings and each later row into a variable,
 * which carries an expression when the row gives one.
 */
using System.IO;
using System.Runtime.InteropServices;
using TalbeRel;

namespace JalsaLia.Model.Formula
{
    /// <summary>
    /// 数式を提供する
    /// BASE_PATH\Formula\（ID）.txt（G2リスト）
    ///   1行目：title= r= format=
    ///   2行目以降：name= unit= mode=（expr= があれば計算式、行の順に評価）
    /// </summary>
    [ComVisible(false)]
    public class FormulaFactory
    {
        /// <summary>
        /// Created on first access of Instance and kept for the life of the process.
        /// </summary>
        private static FormulaFactory _instance = null;

        /// <summary>
        /// インスタンス
        /// </summary>
        public static FormulaFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FormulaFactory();
                }
                return _instance;
            }
        }

        private static string formulaDir
        {
            get { return Path.Combine(PluginEnv.BASE_PATH, "Formula"); }
        }

        /// <summary>
        /// 数式の一覧（ID → 表題）
        /// </summary>
        public IKVBag EnumFormula()
        {
            IKVBag result = new KVBag();
            if (Directory.Exists(formulaDir) == false)
            {
                return result;
            }
            string[] files = Directory.GetFiles(formulaDir, "*.txt");
            // Sorted so the listing follows file-name order.
            System.Array.Sort(files);
            foreach (string file in files)
            {
                // Each file is fully parsed just to read its title; files that are empty or fail
                // to load are left out.
                FormulaContext ctx = this.LoadFormula(Path.GetFileNameWithoutExtension(file));
                if (ctx != null)
                {
                    result.SetValue(Path.GetFileNameWithoutExtension(file), ctx.BaseSetting["title"]);
                }
            }
            return result;
        }

        /// <summary>
        /// 数式を読み込む（なければ null）
        /// </summary>
        public FormulaContext LoadFormula(string id)
        {
            if (StringUtility.IsBlank(id))
            {
                return null;
            }
            KVBagList list = KVBagListUtility.FromG2File(Path.Combine(formulaDir, id + ".txt"));
            if (list == null || list.Count == 0)
            {
                return null;
            }

            FormulaContext ctx = new FormulaContext();
            ctx.BaseSetting.AddFrom(list[0]);
            for (int i = 1; i < list.Count; i++)
            {
                IKVBag kvb = list[i];
                // A missing mode or unit becomes an empty string, so FormulaValue never holds null
                // for either.
                ctx.ValueList.Add(new FormulaValue(kvb["name"], kvb["mode"] ?? string.Empty, kvb["unit"] ?? string.Empty));
                // Example: rows name=a unit=kg and name=b expr=a*2 add two variables, but only b
                // gets an entry in FormulaList.
                if (kvb.ContainsKey("expr"))
                {
                    ctx.FormulaList.SetValue(kvb["name"], kvb["expr"]);
                }
            }
            return ctx;
        }
    }
}
