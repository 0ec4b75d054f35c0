using System.Collections.Generic;

namespace TalbeRel.Excel.Format
{
    /// <summary>
    /// Footerは、ブック抜けの可能性があるのでリスト
    /// </summary>
    public class XlsFooter : List<XlsContent>
    {

    }
}
