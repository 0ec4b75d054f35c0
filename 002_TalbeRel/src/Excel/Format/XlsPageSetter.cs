namespace TalbeRel.Excel.Format
{
    /// <summary>
    /// 取れるページ情報系の継承クラス
    /// </summary>
    public class XlsPageSetter
    {
        /// <summary>
        /// ヘッダー情報(複数加えられる)
        /// </summary>
        public XlsHeader Header { set; get; }

    }
}
