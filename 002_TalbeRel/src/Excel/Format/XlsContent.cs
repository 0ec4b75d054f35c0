/*
 * One value together with the 1-based row and column where DoHeader places it.
 */
using System;

namespace TalbeRel.Excel.Format
{
    public class XlsContent
    {
        public int Row { set; get; }
        public int Column { set; get; }
        public Object Value { set; get; }
    }
}
