/*
 * Turns XML trees into display text: EvalNodeCollection and EvalNodeStyle walk the nodes, and each
 * list, container or item element is rendered by its own private routine. A container looks up a
 * template body from StyleFactory by its xDomain attribute and the requested style. It then fills
 * each variable in that body by finding a descendant through its xName path and rendering that
 * node recursively. An item hands its inner text and xDomain to ApplySystemStyle, which formats
 * dates, times, amounts, numbers, codes and postal codes. An unrecognised style falls back to
 * StyleFactory's default style for the domain, and the class keeps no state of its own.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Xml;
using TalbeRel;

namespace JalsaLia.Model.Style
{
    /// <summary>
    /// Keeps this class out of COM exposure whatever the assembly's COM-visible setting is.
    /// </summary>
    [ComVisible(false)]  
    public class StyleUtility
    {
        /// <summary>
        /// Renders each node with EvalNodeStyle and joins the non-empty outputs with newlines.
        /// Returns false only for a null or empty list; otherwise it returns true even when no node
        /// produced text, and result then stays empty.
        /// </summary>
        public static bool EvalNodeCollection(IList<XmlNode> nodeList, string style, out string result)
        {
            result = String.Empty;
            if (nodeList == null) return false;
            if (nodeList.Count == 0) return false;

            string itemStr;
            foreach (XmlNode xn in nodeList)
            {
                itemStr = String.Empty;
                if (EvalNodeStyle(xn, style, ref itemStr))
                {
                    // Blank items are skipped so no empty lines appear: items "A", "", "B" give
                    // "A\nB".
                    if (result != String.Empty && itemStr != String.Empty)
                    {
                        result += "\n" + itemStr;
                    }
                    else if (result == String.Empty)
                    {
                        result = itemStr;
                    }
                }
            }
            return true;
        }

        //変数を置き換える
        private static bool evalNodeHensuu(XmlNode node, string hensuuFull, ref string result)
        // 変数子をリレーションに従って値をResultにセット
        {
            bool ret = true;
            if (node == null) return false;

            string xname = string.Empty;
            string hensuuStyle = string.Empty;

            // Analyze splits the variable reference into an xName path and the style to use for
            // it, so a variable is formatted by its own style rather than the container's. The
            // node found by that path is rendered with EvalNodeStyle. On a null node or an
            // unmatched path this returns false and result is left untouched.
            HensuuUtility.Analyze(hensuuFull, ref xname, ref hensuuStyle);
            XmlNode relative = getRelativeNode(node, xname);
            if (relative == null)  return false;

            string rel_result = string.Empty;
            if (! EvalNodeStyle(relative, hensuuStyle, ref rel_result)) return false;

            result = rel_result;

            return ret;
        }


        /// <summary>
        /// Dispatches on the lower-cased element name, so tag matching ignores case. Elements with
        /// other names yield an empty string, and the return values of the list, container and item
        /// routines are ignored, so any non-null node returns true. Non-element nodes such as the
        /// document node are passed through: their children are rendered and the non-blank results
        /// joined with newlines. A text node has no children and yields an empty string.
        /// </summary>
        public static bool EvalNodeStyle(XmlNode node, string style, ref string result)
        {
            string tmp_result = string.Empty;

            if (node == null) return false;

            if (node.NodeType == System.Xml.XmlNodeType.Element)
            {
                switch (node.Name.ToLower())
                {
                    case ElementTag.LIST:
                        evalElementList(node, style, ref tmp_result);        
                        break;
                    case ElementTag.CONTAINER:
                        // A fresh StyleContent is passed only because evalElementContainer takes
                        // one by ref; it is replaced there and not read afterwards.
                        StyleContent styleDef = new StyleContent();
                        evalElementContainer(node, style, ref styleDef, ref tmp_result);
                        break;
                    case ElementTag.ITEM:
                        evalElementItem(node, style, ref tmp_result);
                        break;
                }
            }
            else
            {
                // Elementでない
                foreach (XmlNode child in node.ChildNodes)
                {
                    string child_result = string.Empty;
                    if (EvalNodeStyle(child, style, ref child_result))
                    {
                        if (! StringUtility.IsBlank(child_result))
                        {
                            if (StringUtility.IsBlank(tmp_result))
                            {
                                tmp_result = child_result;
                            }
                            else
                            {
                                tmp_result = tmp_result + "\n" + child_result;                            
                            }
                        }
                    }
                }
            }
            result = tmp_result;
            return true;
        }

        #region   - - -  固有機能XMLの解析Module - - - 

        /// <summary>
        /// These are compared with the lower-cased node name, so they must stay lower case.
        /// </summary>
        private class ElementTag
        {
            public const string CONTAINER = "container";
            public const string LIST = "list";
            public const string ITEM = "item";
        }

        // 固有機能XML解析処理
        private static bool evalElementList(XmlNode node, string style, ref string result)
        {
            // Only direct children named container or list contribute; any other child, including
            // text, is skipped. Adjacent containers are joined by the RepeatChar of the style
            // looked up for the later container (empty if no style was found), and nested lists
            // are joined by a newline. For example, containers rendering "X" then "Y" with
            // RepeatChar "、" give "X、Y". Once the node is a valid element this returns true.
            if (node == null) return false;
            if (node.NodeType != XmlNodeType.Element) return false;

            bool ret = true;
            string out_str = string.Empty;
            foreach (XmlNode xn in node.ChildNodes)
            {
                string item_str = string.Empty;
                switch (xn.Name.ToLower())
                {
                    case ElementTag.CONTAINER:
                        StyleContent styleDef = new StyleContent();
                        item_str = string.Empty;
                        if (evalElementContainer(xn, style, ref styleDef, ref item_str))
                        {

                            if (out_str == string.Empty)
                            {
                                out_str = item_str;
                            }
                            else
                            {
                                out_str = out_str + (styleDef == null ? string.Empty : styleDef.RepeatChar) + item_str;
                            }
                        }
                        break;
                    case ElementTag.LIST:
                        item_str = string.Empty;
                        if (evalElementList(xn, style, ref item_str))
                        {
                            if (out_str == string.Empty)
                            {
                                out_str = item_str;
                            }
                            else
                            {
                                out_str = out_str + "\n" + item_str;
                            }
                        }
                        break;
                }
            }
            result = out_str;
            return ret;
        }

        // CONTAINERの解析
        private static bool evalElementContainer(XmlNode node, string style, 
            ref StyleContent styleDef, ref string result)
        {
            bool ret = true;
            if (node == null) return false;
            if (node.NodeType != XmlNodeType.Element) return false;

            // The xDomain attribute and the caller's style select the template; styleDef is handed
            // back so evalElementList can read its RepeatChar.
            string xdomain = HensuuUtility.GetXmlAttributeValue(node, "xDomain");

            styleDef = StyleFactory.Instance.GetStyle(xdomain, style);
            string result_str = styleDef == null ? string.Empty : styleDef.Body;

            // An empty or missing template leaves result unchanged and still returns true.
            if (result_str != string.Empty)
            {
                IKVBag bag = new KVBag();
                // Pickup gathers the template's variable references into the bag; each key is
                // resolved against this container's descendants and substituted with Evaluate. The
                // first unresolved variable stops the loop, result keeps its earlier value and
                // false is returned, so a partly filled template never leaves this method.
                HensuuUtility.Pickup(result_str, bag);
                foreach (KeyValuePair<string, string> pair in bag)
                {
                    string out_text = string.Empty;
                    if (evalNodeHensuu(node, pair.Key, ref out_text))
                    {
                        result_str = HensuuUtility.Evaluate(result_str, pair.Key, out_text);
                    }
                    else
                    {
                        ret = false;
                        break;
                    }
                }
                if (ret)
                {
                    result = result_str;
                }
            }

            return ret;
        }

        // ITEMの解析
        private static bool evalElementItem(XmlNode node, string style, ref string result)
        {
            if (node == null) return false;
            if (node.NodeType != XmlNodeType.Element) return false;

            // InnerText concatenates the text of all descendants, so any markup inside an item is
            // flattened before formatting.
            string source = node.InnerText;

            string xdomain = HensuuUtility.GetXmlAttributeValue(node, "xDomain");

            return ApplySystemStyle(xdomain, source, style, ref result);
        }
        #endregion

        #region   -  Utility  -

        /// <summary>
        /// Resolves an xName path relative to node. Split takes the first segment off hensuuBody
        /// and puts the remainder in nextHensu; direct children are matched on their xName
        /// attribute, and when a remainder exists the search continues inside the matching child.
        /// If that subtree has no match, later siblings with the same xName are still tried, so the
        /// first full match in document order wins. Returns null when nothing matches.
        /// </summary>
        private static XmlNode getRelativeNode(XmlNode node, string hensuuBody)
        {
            if (node == null) return null;
            XmlNode relative = null;

            string xNameBody = hensuuBody;
            string nextHensu = string.Empty;

            HensuuUtility.Split(hensuuBody, ref xNameBody, ref nextHensu);

            string target;
            foreach (XmlNode n in node.ChildNodes)
            {
                target = HensuuUtility.GetXmlAttributeValue(n, "xName");
                if (StringUtility.IsEqual(xNameBody, target))
                {
                    if (StringUtility.IsBlank(nextHensu))
                    {
                        relative = n;
                    }
                    else
                    {
                        relative = getRelativeNode(n, nextHensu);        // DFS探索
                    }
                }

                if (relative != null) break;
            }
            return relative;
        }
        #endregion

        #region   基本ドメインの処理

        /// <summary>
        /// Picks a formatter by domain name; an unknown domain returns the source text unchanged.
        /// Result is cleared first and the formatters' return values are ignored, so this returns
        /// true in every case: a blank postal code, for example, gives an empty result.
        /// </summary>
        public static bool ApplySystemStyle(string domain, string source, string style, ref string result)
        {

            result = string.Empty;

            switch (domain)
            {
                case "日付":
                    applyDate(source, style, ref result);
                    break;

                case "時刻":
                    applyTime(source, style, ref result);
                    break;

                case "金額":
                    applyCurrency(source, style, ref result);
                    break;

                case "数値":
                    applyNumber(source, style, ref result);
                    break;

                case "番号":
                    applyDigit(source, style, ref result);
                    break;

                case "郵便番号":
                    applyZip(source, style, ref result);
                    break;

                default:

                    result = source;
                    break;
            }

            return true;
        }

        // 時間
        private static bool applyTime(string source, string style, ref string result)
        {
            // CastUtility converts the source to a DateTime. Values whose string form equals
            // TIME_UNDEFINED or TIME_ALLDAY get fixed labels before any style is looked at.
            DateTime dtm = CastUtility.ToDateTime(source);

            if (dtm.ToString() == DateTimeConstant.TIME_UNDEFINED.ToString())
            {
                result = "(未定)";
                return true;
            }

            if (dtm.ToString() == DateTimeConstant.TIME_ALLDAY.ToString())
            {
                result = "終日";
                return true;
            }


            switch (style)
            {
                case "AMPM":
                    // The hour part comes from tables indexed by dtm.Hour, so each table needs
                    // entries for hours 0 to 23. Minutes are always two digits: 9:05 gives the
                    // entry for 9 followed by "05".
                    result = DateTimeConstant.TIME_AMPM[dtm.Hour] + dtm.Minute.ToString("00");
                    break;

                case "午前午後":
                    // StrConv with Wide converts the two minute digits to full-width before the 分
                    // suffix is added.
                    result = DateTimeConstant.TIME_AMPM_J[dtm.Hour] + Microsoft.VisualBasic.Strings.StrConv(
                        dtm.Minute.ToString("00"), Microsoft.VisualBasic.VbStrConv.Wide, 0) + "分";
                    break;

                case "CLOCK":
                    result = DateTimeConstant.TIME_AMPM_CLOCK[dtm.Hour] + dtm.Minute.ToString("00");
                    break;


                case "時計":
                    result = DateTimeConstant.TIME_AMPM_CLOCK_J[dtm.Hour] + Microsoft.VisualBasic.Strings.StrConv(
                        dtm.Minute.ToString("00"), Microsoft.VisualBasic.VbStrConv.Wide, 0) + "分";
                    break;

                case "24":
                    result = dtm.ToString("HH:mm");
                    break;

                case "二四":
                    result = DateTimeConstant.TIME_24_J[dtm.Hour] + Microsoft.VisualBasic.Strings.StrConv(
                        dtm.Minute.ToString("00"), Microsoft.VisualBasic.VbStrConv.Wide, 0) + "分";
                    break;

                case "太政官達337":
                    result = DateTimeConstant.TIME_AMPM_337[dtm.Hour] + Microsoft.VisualBasic.Strings.StrConv(
                        dtm.Minute.ToString("00"), Microsoft.VisualBasic.VbStrConv.Wide, 0) + "分";
                    break;


                default:
                    // Unrecognised styles retry with the domain's default from StyleFactory; the
                    // recursion ends only when that default is one of the cases above.
                    return applyTime(source, StyleFactory.Instance.GetDefaultStyle("時刻"), ref result);
            }

            return true;
        }

        // 日付
        private static bool isEmptyDate(DateTime dtm)
        {
            // A date counts as empty when its string form equals DATE_UNDEFINED or DATE_EMPTY; an
            // exception during the comparison is swallowed and the date then counts as present.
            try
            {
                if (dtm.ToString() == DateTimeConstant.DATE_UNDEFINED.ToString())
                {
                    return true;
                }
                if (dtm.ToString() == DateTimeConstant.DATE_EMPTY.ToString())
                {
                    return true;
                }
            } 
            catch {}
            return false;
        }
        private static bool applyDate(string source, string style, ref string result)
        {
            // The ja-JP culture with JapaneseCalendar makes "gg" print the era name and "y" the
            // year within that era. Only the era-based styles pass this culture; the other styles
            // format with the current thread culture.
            DateTime dtm = CastUtility.ToDateTime(source);

            System.Globalization.CultureInfo ci = 
                    new System.Globalization.CultureInfo("ja-JP", true);
            ci.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();

            string out_St = string.Empty;

            switch (style)
            {
                case "和暦":
                    if (isEmptyDate(dtm))
                    {
                        // For an empty date, today's era is printed followed by blank fields so
                        // the output still shows an empty date template. Full-width styles pad
                        // with full-width spaces and half-width styles with ASCII spaces.
                        out_St = DateTime.Today.ToString("gg", ci) + "　　年　　月　　日";
                        break;
                    }
                    out_St = Microsoft.VisualBasic.Strings.StrConv(
                        dtm.ToString("ggy年M月d日", ci), Microsoft.VisualBasic.VbStrConv.Wide, 0);
                    break;

                case "和暦半角":
                    if (isEmptyDate(dtm))
                    {
                        out_St = DateTime.Today.ToString("gg", ci) + "  年  月  日";
                        break;
                    }
                    out_St = dtm.ToString("ggy年M月d日", ci);
                    break;

                case "西暦":
                    if (isEmptyDate(dtm))
                    {
                        out_St = "　　　　年　　月　　日";
                        break;
                    }
                    out_St = Microsoft.VisualBasic.Strings.StrConv(
                        dtm.ToString("yyyy年M月d日"), Microsoft.VisualBasic.VbStrConv.Wide, 0);
                    break;

                case "西暦半角":
                    if (isEmptyDate(dtm))
                    {
                        out_St = "    年  月  日";
                        break;
                    }
                    out_St = dtm.ToString("yyyy年M月d日");

                    break;

                case "簡易":
                    if (isEmptyDate(dtm))
                    {
                        out_St = "　　　　／　　／　　";
                        break;
                    }
                    out_St = Microsoft.VisualBasic.Strings.StrConv(
                        dtm.ToString("yyyy/MM/dd"), Microsoft.VisualBasic.VbStrConv.Wide, 0);
                    break;

                case "簡易半角":
                    if (isEmptyDate(dtm))
                    {
                        out_St = "    /  /  ";
                        break;
                    }
                    out_St = dtm.ToString("yyyy/MM/dd");
                    break;

                case "年度":
                    if (isEmptyDate(dtm))
                    {
                        out_St = string.Empty;
                        break;
                    }
                    out_St = dtm.ToString("ggge");
                    break;

                case "月":
                    if (isEmptyDate(dtm))
                    {
                        out_St = "";
                        break;
                    }
                    // The % prefix makes M a custom specifier; alone, "M" is the standard
                    // month-day pattern, just as "d" alone is the short-date pattern.
                    out_St = dtm.ToString("%M");
                    break;

                case "日":
                    if (isEmptyDate(dtm))
                    {
                        out_St = "";
                        break;
                    }
                    out_St = dtm.ToString("%d");
                    break;

                case "YEAR":
                    if (isEmptyDate(dtm))
                    {
                        out_St = "";
                        break;
                    }
                    out_St = dtm.ToString("yyyy");
                    break;

                case "MONTH":
                    if (isEmptyDate(dtm))
                    {
                        out_St = "";
                        break;
                    }
                    out_St = dtm.ToString("MM");
                    break;
                case "DAY":
                    if (isEmptyDate(dtm))
                    {
                        out_St = "";
                        break;
                    }
                    out_St = dtm.ToString("dd");
                    break;

                default:
                    // Same default-style fallback as applyTime, using the default for 日付.
                    return applyDate(source, StyleFactory.Instance.GetDefaultStyle("日付"), ref result);
            }

            result = out_St;            

            return true;
        }

        // 金額
        private static bool applyCurrency(string source, string style, ref string result)
        {
            // CastUtility converts the source to decimal. The comma styles print whole values with
            // no decimal part and otherwise keep up to twelve fraction digits, so 1234567.5 gives
            // "1,234,567.5".
            decimal dec = CastUtility.ToDecimal(source);

            string out_St = string.Empty;
            int oku, man, ichi;

            switch (style)
            {
                case "全角カンマ":
                    if (Math.Floor(dec) == dec)
                    {
                        out_St = dec.ToString("#,##0");
                    }
                    else
                    {
                        out_St = dec.ToString("#,##0.############");
                    }
                    out_St = Microsoft.VisualBasic.Strings.StrConv(
                        out_St, Microsoft.VisualBasic.VbStrConv.Wide, 0);
                    break;

                case "全角":
                    // Splits the amount into 億 (10^8), 万 (10^4) and remainder units. For
                    // 123456789: oku = 1, man = 12345 % 10000 = 2345, ichi = 123456789 − 100000000
                    // − 23450000 = 6789, giving 1億2345万6789 before widening. Zero units are
                    // omitted, so 0 gives an empty string, and the int casts drop any fraction.
                    oku = (int)Math.Floor(dec / 100000000);
                    man = (int)Math.Floor(dec / 10000) % 10000;
                    ichi = (int)(dec - (oku * 100000000m) - (man * 10000));

                    if (oku != 0)
                    {
                        out_St += oku.ToString() + "億";
                    }
                    if (man != 0)
                    {
                        out_St += man.ToString() + "万";
                    }
                    if (ichi != 0)
                    {
                        out_St += ichi.ToString();
                    }

                    out_St = Microsoft.VisualBasic.Strings.StrConv(
                        out_St, Microsoft.VisualBasic.VbStrConv.Wide, 0);

                    break;

                case "全角数値":
                    out_St = Microsoft.VisualBasic.Strings.StrConv(
                        dec.ToString(), Microsoft.VisualBasic.VbStrConv.Wide, 0);
                    break;

                case "半角カンマ":
                    if (Math.Floor(dec) == dec)
                    {
                        out_St = dec.ToString("#,##0");
                    }
                    else
                    {
                        out_St = dec.ToString("#,##0.############");
                    }
                    break;

                case "半角":
                    oku = (int)Math.Floor(dec / 100000000);
                    man = (int)Math.Floor(dec / 10000) % 10000;
                    ichi = (int)(dec - (oku * 100000000m) - (man * 10000));

                    if (oku != 0)
                    {
                        out_St += oku.ToString() + "億";
                    }
                    if (man != 0)
                    {
                        out_St += man.ToString() + "万";
                    }
                    // Same split as the full-width case without widening; a zero remainder appends
                    // nothing.
                    if (ichi == 0)    break;
                    out_St += ichi.ToString();
                    break;

                case "半角数値":
                    out_St = dec.ToString();
                    break;
                default:
                    return applyCurrency(source, StyleFactory.Instance.GetDefaultStyle("金額"), ref result);
            }
            result = out_St;
            return true;
        }

        // 数値
        private static bool applyNumber(string source, string style, ref string result)
        {
            // Works like applyCurrency without the 億/万 styles. The comma styles always use the
            // optional-fraction pattern, which prints no decimal point for whole values.
            decimal dec = CastUtility.ToDecimal(source);
            string out_St = string.Empty;

            switch (style)
            {
                case "全角":
                    out_St = Microsoft.VisualBasic.Strings.StrConv(
                        dec.ToString(), Microsoft.VisualBasic.VbStrConv.Wide, 0);
                    break;

                case "半角":
                    out_St = dec.ToString();
                    break;

                case "全角カンマ":
                    out_St = Microsoft.VisualBasic.Strings.StrConv(
                        dec.ToString("#,##0.############"), Microsoft.VisualBasic.VbStrConv.Wide, 0);
                    break;

                case "半角カンマ":
                    out_St = dec.ToString("#,##0.############");
                    break;

                default:
                    return applyNumber(source, StyleFactory.Instance.GetDefaultStyle("数値"), ref result);
            }
            result = out_St;
            return true;
        }

        // 番号
        private static bool applyDigit(string source, string style, ref string result)
        {
            // Only changes character width; the text is not parsed as a number, so leading zeros
            // and non-digit characters are kept.
            switch (style)
            {
                case "半角":
                    result = Microsoft.VisualBasic.Strings.StrConv(
                        source, Microsoft.VisualBasic.VbStrConv.Narrow, 0);
                    break;
                case "全角":
                    result = Microsoft.VisualBasic.Strings.StrConv(
                        source, Microsoft.VisualBasic.VbStrConv.Wide, 0);
                    break;
                default:
                    return applyDigit(source, StyleFactory.Instance.GetDefaultStyle("番号"), ref result);
            }
            return true;
        }

        // 郵便番号
        private static bool applyZip(string source, string style, ref string result)
        {

            // A blank source returns false, leaving result as ApplySystemStyle cleared it.
            if (StringUtility.IsBlank(source))
            {
                return false;
            }

            string zip_left = source;
            string zip_Right = string.Empty;

            // The text is narrowed first so that a full-width hyphen is found and the split counts
            // half-width characters.
            string narrowSource = Microsoft.VisualBasic.Strings.StrConv(
                                source, Microsoft.VisualBasic.VbStrConv.Narrow, 0);

            // Splits at the hyphen when there is one, otherwise after the third character;
            // "1000001" gives "100" and "0001".
            if (narrowSource.Contains("-"))
            {
                zip_left = StringUtility.LeftBefore(narrowSource, "-");
                zip_Right = StringUtility.RightAfter(narrowSource, "-");
            }
            else if (narrowSource.Length > 3)
            {
                zip_left = narrowSource.Substring(0, 3);
                zip_Right = narrowSource.Substring(3, narrowSource.Length - 3);
            }

            // Padding with spaces to 3 and 4 characters keeps the position styles 1 to 7 in range:
            // "1234" becomes "123" and "4   ", so style 5 returns a space.
            if (zip_left.Length < 3)
            {
                zip_left = zip_left.PadRight(3);
            }

            if (zip_Right.Length < 4)
            {
                zip_Right = zip_Right.PadRight(4);
            }

            string out_St = string.Empty;
            switch (style)
            {
                case "全角":

                    out_St = Microsoft.VisualBasic.Strings.StrConv(
                        zip_left
                        + "-" + zip_Right
                        , Microsoft.VisualBasic.VbStrConv.Wide, 0);
                    break;

                case "半角":

                    out_St = zip_left + "-" + zip_Right;
                    break;

                // Styles 1 to 3 return single characters of the first part and styles 4 to 7
                // single characters of the second.
                case "1": out_St = zip_left[0].ToString(); break;
                case "2": out_St = zip_left[1].ToString(); break;
                case "3": out_St = zip_left[2].ToString(); break;
                case "4": out_St = zip_Right[0].ToString(); break;
                case "5": out_St = zip_Right[1].ToString(); break;
                case "6": out_St = zip_Right[2].ToString(); break;
                case "7": out_St = zip_Right[3].ToString(); break;                

                default:
                    // Same default-style fallback as the other formatters, using the default for
                    // 郵便番号.
                    return applyZip(source, StyleFactory.Instance.GetDefaultStyle("郵便番号"), ref result);
            }

            result = out_St;

            return true;
        }

        #endregion
    }
}
