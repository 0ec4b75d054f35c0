namespace JalsaLia.Model.Formula
{
    /// <summary>
    /// FormulaValueの情報などを取得する
    /// 
    /// </summary>
    public interface IFormulaValue
    {

        /// <summary>
        /// 変数名称
        /// </summary>
        string Name { get; }


        /// <summary>
        /// 出力時の表示モード = name or value
        /// </summary>
        string Mode { get; set; }

        /// <summary>
        /// 単位
        /// </summary>
        string Unit { get; }

    }

}
