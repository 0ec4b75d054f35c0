/*
 * Holds one loaded formula: its header settings, its declared variables and the expressions to
 * evaluate, all filled by FormulaFactory.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TalbeRel;

namespace JalsaLia.Model.Formula
{
    /// <summary>
    /// 数式
    /// </summary>
    [ComVisible(false)]
    public class FormulaContext
    {
        /// <summary>
        /// All three collections start empty and have private setters, so FormulaFactory fills them
        /// in place instead of replacing them.
        /// </summary>
        public FormulaContext()
        {
            this.BaseSetting = new KVBag();
            this.ValueList = new List<IFormulaValue>();
            this.FormulaList = new KVBag();
        }

        /// <summary>
        /// 基本設定（title：表題、r：結果の変数名、format：結果の書式）
        /// </summary>
        public IKVBag BaseSetting { get; private set; }

        /// <summary>
        /// 変数の一覧
        /// </summary>
        public IList<IFormulaValue> ValueList { get; private set; }

        /// <summary>
        /// 変数名 → 計算式（この順に評価する）
        /// </summary>
        public IKVBag FormulaList { get; private set; }
    }
}
