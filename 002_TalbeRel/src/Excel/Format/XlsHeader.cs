using System.Collections.Generic;

namespace TalbeRel.Excel.Format
{
    /// <summary>
    /// Headerは、ブック抜けの可能性があるのでリスト
    /// </summary>
    public class XlsHeader : List<XlsContent>
    {

    }
}
