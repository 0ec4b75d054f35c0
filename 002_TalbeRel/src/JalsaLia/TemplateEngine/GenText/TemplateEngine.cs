/*
 * Models a template key such as 【A〈１〉・B『v』［t］】 as a path of segments, each with a name, an
 * optional subscript and optional view and tool styles. Assigning Name parses a key into segments
 * split on ・, and reading Name rebuilds a normalized key from those segments. The merge processor
 * relies on this round trip to renumber the last segment of repeat-area keys. StringUtil provides
 * the StrConv wrapper for subscript digits and the first-bracket-pair extraction that the parser
 * uses.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data.OleDb;

using Ionic.Zip;

using Microsoft.VisualBasic;

namespace JalsaLia.TemplateEngine.GenText {
    internal class FieldItem
    {
        public FieldItem()
        {
            // -1 means no subscript, 0 stands for 〈数〉, and positive values are written as 〈n〉.
            this.Subscript = -1;
        }
        public string Name { get; set; }
        public int Subscript { get; set; }
        public string ViewStyle { get; set; }
        public string ToolStyle { get; set; }
    }

    internal class FieldPath
    {
        public FieldPath()
        {
        }

        public FieldPath(string strHensuu)
        {
            this.Name = strHensuu;
        }

        private List<FieldItem> items = null;
        /// <summary>
        /// The list is created on first access, so Items is never null.
        /// </summary>
        public List<FieldItem> Items
        {
            get
            {
                if (this.items == null)
                {
                    this.items = new List<FieldItem>();
                }
                return this.items;
            }
        }

        /// <summary>
        /// Segments are joined with ・ and the result is wrapped in 【】. A segment with an empty name
        /// ends the path, and an empty path gives "". Subscript 0 is written as 〈０〉 for
        /// FormatType.System and as 〈数〉 otherwise, and styles are written only for FormatType.All.
        /// </summary>
        public string GetFormatName(FormatType format)
        {
            StringBuilder strBuilder = new StringBuilder();
            foreach (FieldItem f in this.Items)
            {
                if (string.IsNullOrEmpty(f.Name))
                {
                    break;
                }

                if (strBuilder.Length == 0)
                {
                    strBuilder.Append(f.Name);
                }
                else
                {
                    strBuilder.AppendFormat("・{0}", f.Name);
                }

                if (f.Subscript > 0)
                {
                    // The digits go through StrConv with StringConvertType.Wide, and the parser
                    // reverses this with StringConvertType.Nallow before int.Parse.
                    strBuilder.AppendFormat("〈{0}〉", f.Subscript.ToString().StrConv(StringConvertType.Wide));
                }
                else if (f.Subscript == 0)
                {
                    if (format == FormatType.System)
                    {
                        strBuilder.AppendFormat("〈０〉");
                    }
                    else
                    {
                        strBuilder.AppendFormat("〈数〉");
                    }
                }

                if (format == FormatType.All)
                {
                    if (!string.IsNullOrEmpty(f.ViewStyle))
                    {
                        strBuilder.AppendFormat("『{0}』", f.ViewStyle);
                    }

                    if (!string.IsNullOrEmpty(f.ToolStyle))
                    {
                        strBuilder.AppendFormat("［{0}］", f.ToolStyle);
                    }
                }
            }


            if (strBuilder.Length > 0)
            {
                strBuilder.Insert(0, "【");
                strBuilder.Append("】");

                return strBuilder.ToString();
            }
            return "";

        }

        public string Name
        {
            get
            {
                // Reading Name always uses the All form, with styles, so Clone keeps them.
                return GetFormatName(FormatType.All);
            }

            set
            {
                // Items are cleared first, so a string without a 【...】 pair leaves an empty path
                // whose Name is "".
                this.Items.Clear();
                // Only the text between the first 【 and the next 】 is used; anything outside it is
                // ignored.
                string strHensuu = value.GetInnerString('【', '】');
                if (string.IsNullOrEmpty(strHensuu))
                {
                    return;
                }

                string[] arrHensu = strHensuu.Split('・');
                foreach (string strHensu in arrHensu)
                {
                    // Each segment is trimmed, so 【 A ・ B 】 gives the names A and B.
                    string strItemText = strHensu.Trim();

                    FieldItem item = new FieldItem();
                    // Only the first 『』 pair and the first ［］ pair are taken, and Replace removes
                    // every copy of that exact bracketed text from the name.
                    item.ViewStyle = strItemText.GetInnerString('『', '』');
                    if (!string.IsNullOrEmpty(item.ViewStyle))
                    {
                        strItemText = strItemText.Replace("『" + item.ViewStyle + "』", "");
                    }

                    item.ToolStyle = strItemText.GetInnerString('［', '］');
                    if (!string.IsNullOrEmpty(item.ToolStyle))
                    {
                        strItemText = strItemText.Replace("［" + item.ToolStyle + "］", "");
                    }

                    // The subscript is read from the trimmed name with its styles removed, so 〈１〉 is
                    // found wherever the styles stood, and an empty segment is left as it is.
                    if (strItemText.EndsWith("〉", StringComparison.Ordinal))
                    {
                        // For "B〈１２〉", subscriptPos is 1 and the digits are the two characters
                        // between the angle brackets.
                        int subscriptPos = strItemText.LastIndexOf("〈");
                        if (subscriptPos >= 0)
                        {
                            string strSubscriptNumber = strItemText.Substring(subscriptPos + 1, strItemText.Length - subscriptPos - 2);
                            if (strSubscriptNumber == "数")
                            {
                                //〈数〉は添え字0として扱う
                                item.Subscript = 0;
                            }
                            else
                            {
                                // 数値が指定された場合は、数値の添え字とする、
                                item.Subscript = int.Parse(strSubscriptNumber.StrConv(StringConvertType.Nallow));
                                if (item.Subscript < 0)
                                {
                                    //負数は添え字なしとする
                                    item.Subscript = -1;
                                }
                            }

                            //添え字の部分をフィールド名から削る
                            strItemText = strItemText.Substring(0, subscriptPos);
                        }
                        else
                        {
                            //〈がない場合は末尾の〉だけを削る
                            strItemText = strItemText.Substring(0, strItemText.Length - 1);
                        }
                    }

                    // The name can be empty, for example from the segment "〈１〉"; GetFormatName
                    // then stops at that segment.
                    item.Name = strItemText;
                    this.Items.Add(item);
                }
            }
        }

        public FieldPath Clone()
        {
            // The clone is parsed from the All-form text, so it gets new FieldItem objects with
            // the same names, subscripts and styles, and changing them leaves the original
            // untouched.
            return new FieldPath(this.Name);
        }
    }

    internal static class StringUtil
    {
        public static string StrConv(this string data, StringConvertType type)
        {
            // Calls Microsoft.VisualBasic's Strings.StrConv with locale ID 0, casting the
            // StringConvertType value directly to VbStrConv.
            return Microsoft.VisualBasic.Strings.StrConv(data, (VbStrConv)type, 0);
        }
        /// <summary>
        /// Returns the text between the first startChar and the next endChar after it, or "" when
        /// either is missing; "x【ab】【c】" gives "ab".
        /// </summary>
        public static string GetInnerString(this string source, char startChar, char endChar)
        {
            int pos = source.IndexOf(startChar);
            if (pos >= 0)
            {
                int posEnd = source.IndexOf(endChar, pos + 1);
                if (posEnd >= 0)
                {
                    return source.Substring(pos + 1, posEnd - pos - 1);
                }
            }

            return "";
        }
    }
}
