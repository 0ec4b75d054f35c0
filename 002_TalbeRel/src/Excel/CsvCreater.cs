/*
 * Writes a sequence of objects to a CSV file in Shift_JIS: one header line from the column
 * headers, then one line per item. Each cell value is read by reflection along a dotted property
 * path taken from ColInf.KeyName and turned into text by GetStrValue. Every field is wrapped in
 * double quotes with embedded quotes doubled, and lines end in CRLF. The class is used through its
 * lazily created shared Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using TalbeRel.Excel.Format;

namespace TalbeRel.Excel
{
    class CSVCreater
    {
        /// <summary>
        /// Created on first access to Instance and then reused; the class holds no other state.
        /// </summary>
        private static CSVCreater _Instance;
        public static CSVCreater Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new CSVCreater();
                }
                return _Instance;
            }
        }


        /// <summary>
        /// Resolves a dotted path one segment at a time: for "Customer.Name" it reads Customer,
        /// then recurses on that value with "Name". A property that is not found, or a null value
        /// along the way, yields null.
        /// </summary>
        private object GetObjValue(object obj, String keyName)
        {

            var key = keyName;
            var bindKey = String.Empty;
            if (keyName.Contains("."))
            {
                var currentKey = key.Substring(0, key.IndexOf("."));

                //次のバインドキー
                bindKey = key.Substring(key.IndexOf(".") + 1);

                //今のキー
                key = currentKey;
            }

            var type = obj.GetType();

            var p = type.GetProperty(key);
            if (p != null)
            {
                if (false == String.IsNullOrEmpty(bindKey))
                {
                    var value = p.GetValue(obj, null);
                    if (value == null) return null;
                    //次がある場合は再帰呼び出し
                    return GetObjValue(value, bindKey);
                }
                else
                {
                    if (null == p.GetValue(obj, null))
                        return null;
                    return p.GetValue(obj, null);
                }
            }

            return null;
        }


        public void Execute(String path,ColInfSet cis, System.Collections.IEnumerator itr)
        {
            // Any existing file is removed first, so the StreamWriter opened in append mode starts
            // from an empty file.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            // The header line must come before DoWork; the using block closes the writer even when
            // writing a row throws.
            using (StreamWriter wr = new StreamWriter(path, true, System.Text.Encoding.GetEncoding("Shift_JIS")))
            {

                //まずはヘッダ部分出力
                DoHeader(wr,cis);

                //次に書き込み
                DoWork(wr,cis, itr);

                //終了
                wr.Close();
            }
        }


        private void DoHeader(StreamWriter wr, ColInfSet cis)
        {
            String s = string.Empty;
            foreach (ColInf ci in cis)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    s += ",";
                }
                // A null header becomes an empty quoted field; a header He said "Hi" is written as
                // "He said ""Hi""".
                s += "\"" + (ci.Header ?? string.Empty).Replace("\"", "\"\"")+"\"";
            }

            wr.Write(s+"\r\n");
        }


        private void DoWork(StreamWriter wr, ColInfSet cis, System.Collections.IEnumerator itr)
        {
            while (itr.MoveNext())
            {
                String s = string.Empty;
                foreach (ColInf ci in cis)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        s += ",";
                    }
                    // itr.Current is the item for every column of the line; a null value, a
                    // missing property or a failed conversion all produce an empty quoted field.
                    s += "\"" + GetStrValue(GetObjValue(itr.Current, ci.KeyName),ci).Replace("\"", "\"\"") +"\"";
                }
                wr.Write(s + "\r\n");
            }
        }

        private String GetStrValue(object val, TalbeRel.Excel.Format.ColInf c)
        {
            if (null == val) return string.Empty;

            try
            {

                object valstr = null;
                switch (c.FormatLocal)
                {
                    case TalbeRel.Excel.Format.FormatLocalType.Date:
                        // A Date column whose value is not a DateTime fails the cast and yields an
                        // empty string through the catch; FormatDataStr is applied with the
                        // current culture, and other types use the value's own ToString.
                        DateTime dtm = (DateTime)val;
                        valstr = dtm.ToString(c.FormatDataStr);
                        break;

                    case TalbeRel.Excel.Format.FormatLocalType.String:
                        valstr = val;
                        break;
                    default:
                        valstr = val;
                        break;
                }

                if (null == valstr) return string.Empty;
                return valstr.ToString();
            }
            catch
            {
                return String.Empty;
            }
        }

    }
}
