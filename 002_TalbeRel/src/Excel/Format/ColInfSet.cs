/*
 * Ordered list of ColInf column definitions plus a lower-cased key and a version string, with
 * helpers that read a version attribute from XML and map attribute text to alignment, value type
 * and sort order. The writers walk the list in order to lay out columns, and GetCI finds a column
 * by its KeyName. Version lookups load the whole XML document and scan its ColInfSet elements for
 * a matching key attribute. Disposal only records that it has happened.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Linq;

namespace TalbeRel.Excel.Format
{
    /// <summary>
    /// ColInfのListを集めたもの
    /// </summary>
    public class ColInfSet : List<ColInf>, IDisposable
    {

        public ColInfSet()
        {
            this._cisKey = String.Empty;
        }

        /// <summary>
        /// キーを指定して生成
        /// </summary>
        /// <param name="key"></param>
        public ColInfSet(String key)
        {
            // The key is stored lower-cased; a null key throws NullReferenceException here.
            this._cisKey = key.ToLower();
        }

        /// <summary>
        /// ストリームの内容をコピーする
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        public static void CopyStream(System.IO.Stream input, System.IO.Stream output)
        {
            byte[] buffer = new byte[8192];
            int count;
            // Copies in 8 KB chunks until Read returns 0; neither stream is closed or rewound.
            while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, count);
            }
        }

        /// <summary>
        /// Defaultのバージョンを取得
        /// </summary>
        /// <returns></returns>
        private String GetDataVersion(Stream inputStream, String key)
        {
            // The whole document is loaded before it is searched.
            using (XmlReader reader = XmlReader.Create(inputStream))
            {
                XDocument xml = XDocument.Load(reader);
                return this.GetDataVersionImpl(xml, key);
            }
        }

        /// <summary>
        /// 現在の設定ファイルのバージョンを取得
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private String GetDataVersion(String file, String key)
        {
            using (XmlReader reader = XmlReader.Create(file))
            {
                XDocument xml = XDocument.Load(reader);
                return this.GetDataVersionImpl(xml, key);
            }
        }

        /// <summary>
        /// データのバージョンをxmlから取得する
        /// </summary>
        /// <param name="xdoc"></param>
        /// <returns></returns>
        private String GetDataVersionImpl(XDocument xdoc, String key)
        {
            foreach (XElement node in xdoc.Descendants("ColInfSet"))
            {
                // Key comparison is exact and case-sensitive; the first matching element wins, and
                // a match without a version attribute yields "00.00.00".
                if (node.Attribute("key").Value == key)
                {
                    try
                    { return node.Attribute("version").Value; }
                    catch { return "00.00.00"; }
                }
            }
            // "00.00.00" is also the result when no element matches.
            return "00.00.00";
        }

        private String GetDefaultDataPath()
        {

            return String.Empty;
        }

        /// <summary>
        /// key名からColInfを取得する
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public ColInf GetCI(String keyName)
        {
            // Linear search by exact, case-sensitive KeyName; returns the first match or null.
            foreach (ColInf ci in this)
            {
                if (ci.KeyName == keyName)
                {
                    return ci;
                }
            }
            return null;
        }

        /// <summary>
        /// Left,Center,Rightの文字列を各々に対応した値に直す
        /// 上記以外は、自動調整に倒す
        /// </summary>
        /// <param name="align"></param>
        /// <returns></returns>
        private FormatAlignment GetStr2PosHorz(String align)
        {
            // Case-insensitive; any other text, such as "justify", falls back to Normal, and null
            // input throws.
            switch (align.ToLower())
            {
                case "center": return FormatAlignment.Center;
                case "right": return FormatAlignment.Right;
                case "left": return FormatAlignment.Left;
                default: return FormatAlignment.Normal;
            }
        }

        private String GetAttrValue(XElement node, String key)
        {
            try
            {
                // A missing attribute makes .Value throw, which is caught and turned into an empty
                // string.
                return node.Attribute(key).Value;
            }
            catch { return String.Empty; }
        }

        private FormatLocalType GetFormatLocalType(String type)
        {
            switch (type.ToLower())
            {
                case "string": return FormatLocalType.String;
                case "date": return FormatLocalType.Date;
                case "double": return FormatLocalType.Double;
                case "number": return FormatLocalType.Number;
                case "number3kugiri": return FormatLocalType.Number3Kugiri;
            }
            // Unrecognized text gives Miteigi, which the Excel writer handles like String and the
            // CSV writer passes through unchanged.
            return FormatLocalType.Miteigi;
        }

        private ColInfSortOrderBy GetSortOrderBy(String orderby)
        {
            switch (orderby.ToLower())
            {
                case "asc": return ColInfSortOrderBy.Asc;
                case "desc": return ColInfSortOrderBy.Desc;
            }
            // Case-insensitive asc or desc; any other text gives None.
            return ColInfSortOrderBy.None;
        }

        private String _cisKey = String.Empty;
        public String KeyName { get { return this._cisKey; } }

        /// <summary>
        /// cacheファイルの所定場所
        /// </summary>
        private String _FileCashPath = String.Empty;
        private String _version = String.Empty;
        public String Version
        {
            // An unset or empty version reads as "00.00.00".
            get { if (String.IsNullOrEmpty(_version)) { return "00.00.00"; } else return _version; }
            set { this._version = value; }
        }

        /// <summary>
        /// Destructor用
        /// </summary>
        ~ColInfSet()
        {
            // Both the finalizer and Dispose route to Dispose(bool); Dispose then suppresses
            // finalization.
            Dispose(false);
        }

        /// <summary>
        /// 明示的な開放條項
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls harmless; no resources are released here.
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }
    }
}
