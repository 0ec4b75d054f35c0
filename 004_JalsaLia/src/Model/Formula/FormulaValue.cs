/*
 * Describes one formula variable by its name, display mode and unit.
 */
using System.Runtime.InteropServices;

namespace JalsaLia.Model.Formula
{
    /// <summary>
    /// 数式の変数
    /// </summary>
    [ComVisible(false)]
    public class FormulaValue : IFormulaValue
    {
        /// <summary>
        /// Values are stored as given. Name and Unit are fixed afterwards, while callers may change
        /// Mode.
        /// </summary>
        public FormulaValue(string name, string mode, string unit)
        {
            this.Name = name;
            this.Mode = mode;
            this.Unit = unit;
        }

        /// <summary>
        /// 変数名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 出力時の表示モード（"編集" なら入力欄）
        /// </summary>
        public string Mode { get; set; }

        /// <summary>
        /// 単位
        /// </summary>
        public string Unit { get; private set; }
    }
}
