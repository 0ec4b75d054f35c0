/*
 * Fills a text template in place. Each 【key】 is replaced by a value from the data source, and a
 * repeat area 《｛【key】｝body》 is expanded into as many copies of its body as GetCollectionCount
 * returns, with that key's last path segment numbered 〈1〉, 〈2〉 and so on in each copy. DoMerge
 * drives the scan: SearchHensuuStr finds the next key from carretStart, then the value or loop
 * helper edits the shared StringBuilder and moves the two cursors for the next search. Inserted
 * values are escaped for XML, and line breaks become <LineBreak/>. Expanded copies are scanned
 * again, so their numbered keys are filled on later passes.
 */
using System;
using System.Text;

using Microsoft.VisualBasic;

namespace JalsaLia.TemplateEngine.GenText
{
    /// <summary>
    /// 文書の中に現われる変数Key文字列を探し、データで置き換えます。
    /// </summary>
    public class GenTextMergeProcessor
    {
        /// <summary>
        /// 変数Key文字列検索に利用するStringBuilder
        /// </summary>
        private StringBuilder sb = null;

        /// <summary>
        /// 現在見ている位置 開始カーソル
        /// </summary>
        private int carretStart = 0;
        /// <summary>
        /// 現在見ている位置 終了カーソル
        /// </summary>
        private int carretEnd = 0;

        /// <summary>
        /// Queried with the key text without its brackets: GetStringValue for plain keys and
        /// GetCollectionCount for repeat-area keys.
        /// </summary>
        private ITEDataSource ds;

        /// <summary>
        /// 変数Key文字列検索クラスのコンストラクタ。
        /// </summary>
        public GenTextMergeProcessor(string doc, ITEDataSource ds)
        {
            if (doc == null) throw new ArgumentNullException("doc");
            // The template is copied into a StringBuilder, and every later edit changes it in
            // place.
            sb = new StringBuilder(doc);
            if (ds == null) throw new ArgumentNullException("ds");
            this.ds = ds;
        }

        /// <summary>
        /// 変数Key文字列検索終了後、変数Keyを変換した検索結果を戻します。
        /// </summary>
        /// <returns>検索結果</returns>
        public override string ToString()
        {
            // Returns the current text, which is the merged result after DoMerge.
            return sb.ToString();
        }
        /// <summary>
        /// ・テンプレート文書中の【変数】をデータソースの値で置き換えます。
        /// ・《｛【変数】｝...》で囲まれた繰り返し領域は、データの件数分だけ展開します。
        /// </summary>
        public void DoMerge()
        {
            //文書の先頭から検索する
            this.carretStart = 0;
            // carretStart is where the next key search begins, and carretEnd marks the exclusive
            // end of the span being replaced.
            this.carretEnd = 0;
            while (true)
            {
                //変数Keyを探す　見付けられなかったら、検索を終了する
                SearchResult ret = SearchHensuuStr();
                if (ret.Found == false)
                {
                    break;
                }

                //変数Keyの値を設定する
                if (ret.InLoop)
                {
                    // The count is looked up with the text between the brackets, so 【A・B】 queries
                    // "A・B".
                    inputDataStringLoop(ret.Hensuu, this.ds.GetCollectionCount(ret.GetObjectPathExpr()));
                }
                else
                {
                    // For 【AB】 at 1..5 with the value "x&y", SetText returns 3, so the next search
                    // starts at 8, just after the escaped text.
                    inputDataString(ret.Hensuu, this.ds.GetStringValue(ret.GetObjectPathExpr()));
                }

                //置き換えた位置から検索を続ける
                this.carretEnd = this.carretStart;
            }
        }

        /// <summary>
        /// 指定位置以降で指定した文字を探します。
        /// </summary>
        /// <param name="ch">探す値</param>
        /// <param name="startPos">探す開始位置</param>
        /// <returns>見付かった位置、見付けられなかった時は、-1を返します。</returns>
        private int FindNext(char ch, int startPos)
        {
            // Linear scan from startPos; used to find 【, 】 and ｝.
            for (int i = startPos; i < this.sb.Length; i++)
            {
                if (this.sb[i] == ch)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// 現在のカーソル範囲の文字列を取得します。
        /// </summary>
        /// <returns>検索中の文字列</returns>
        private string GetCarretText()
        {
            return GetText(this.carretStart, this.carretEnd);
        }

        /// <summary>
        /// 指定した範囲の文字列を取得します。
        /// </summary>
        /// <param name="startPos">取得 開始位置</param>
        /// <param name="endPos">取得 終了位置</param>
        /// <returns>取得した文字列</returns>
        private string GetText(int startPos, int endPos)
        {
            StringBuilder work = new StringBuilder();
            // endPos is exclusive, so GetText(3, 5) returns the characters at 3 and 4.
            for (int i = startPos; i < endPos; i++)
            {
                work.Append(this.sb[i]);
            }
            return work.ToString();
        }

        /// <summary>
        /// 現在のカーソル範囲の文字列を置き換えます。
        /// </summary>
        /// <param name="value">設定する文字列</param>
        /// <returns>変位文字数</returns>
        private int SetCarretText(string value)
        {
            return SetText(this.carretStart, this.carretEnd, value);
        }

        /// <summary>
        /// 指定した範囲の文字列を置き換えます。
        /// </summary>
        /// <param name="value">設定する文字列</param>
        /// <returns>変位文字数</returns>
        private int SetText(int startPos, int endPos, string value)
        {
            // Every value written through SetText is escaped, including the "" that deletes a
            // repeat area; body copies in the loop are inserted directly and are not escaped
            // again.
            value = ValidateXmlString(value);

            int inputLen = 0;
            int removeLen = endPos - startPos;
            // A null or empty value simply deletes the range.
            this.sb.Remove(startPos, removeLen);
            if (string.IsNullOrEmpty(value) == false)
            {
                inputLen = value.Length;
                this.sb.Insert(startPos, value);
            }

            // Replacing the 4-character 【AB】 with "x&y", escaped to the 7-character "x&amp;y",
            // gives 7 - 4 = 3.
            return inputLen - removeLen;
        }

        /// <summary>
        /// 文字列をXmlとして有効な形に変換します。
        /// </summary>
        /// <param name="value">変換する文字列</param>
        /// <returns>Xml文字列として有効な文字列</returns>
        private string ValidateXmlString(string value)
        {
            // Null and "" both become "", so a missing value deletes its key.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // & is replaced first so the & in the entities added next is not escaped again: "<"
            // becomes "&lt;", not "&amp;lt;".
            value = value.Replace("&", "&amp;");
            value = value.Replace("<", "&lt;");
            value = value.Replace(">", "&gt;");
            value = value.Replace("\"", "&quot;");
            value = value.Replace("'", "&apos;");

            // CRLF is replaced before LF and CR so that one Windows line break gives one
            // <LineBreak/>, not two.
            if (value.IndexOf("\r\n") >= 0)
                value = value.Replace("\r\n", "<LineBreak/>");
            if (value.IndexOf('\n') >= 0)
                value = value.Replace("\n", "<LineBreak/>");
            if (value.IndexOf('\r') >= 0)
                value = value.Replace("\r", "<LineBreak/>");

            return value;
        }

        /// <summary>
        /// 現在位置から【】で囲まれた変数Keyを検索します。
        /// </summary>
        /// <returns>検索結果</returns>
        private SearchResult SearchHensuuStr()
        {
            string strCandidateText = string.Empty; //変数名候補文字列
            int nextPos = this.carretStart;
            bool foundField = false;

            // Only the first 【 after the cursor is tried; a 【 with no 】 anywhere after it is
            // reported as not found, which ends DoMerge.
            if (nextPos < this.sb.Length)
            {
                //【】で囲まれた文字列を変数として取得します。
                int curPos = FindNext('【', nextPos);
                if (curPos >= 0)
                {
                    int startPos = curPos + 1;
                    int endPos = FindNext('】', startPos);
                    if (endPos >= 0)
                    {
                        // The cursors become the half-open span of the key including both
                        // brackets; for "x【AB】" they are 1 and 5.
                        this.carretStart = curPos;
                        this.carretEnd = endPos;
                        if (this.carretEnd < this.sb.Length)
                        {
                            this.carretEnd++;
                        }
                        strCandidateText = GetCarretText();
                        foundField = true;
                    }
                }
            }
            
            //変数の直前が《｛であれば繰り返し領域の中とみなす
            bool isInLoop = false;
            if (foundField)
            {
                // Only the two characters directly before 【 are checked, so any space between 《｛
                // and the key makes it an ordinary value key.
                int checkPos = carretStart - 2;
                if (checkPos >= 0)
                {
                    string checkStr = GetText(checkPos, carretStart);
                    if (checkStr == "《｛")
                    {
                        isInLoop = true;
                    }
                }
            }

            return new SearchResult()
            {
                Found = foundField,
                Hensuu = strCandidateText,
                InLoop = isInLoop
            };
        }

        /// <summary>
        /// 変数Keyの位置に文字列を設定します。
        /// </summary>
        /// <param name="hensuu">変数Key</param>
        /// <param name="data">設定する値</param>
        private void inputDataString(string hensuu, string data)
        {
            // 挿入した値の後ろから検索を続ける（値の中の【】は変数Keyとして扱わない）
            this.carretStart = this.carretEnd + SetCarretText(data);
        }

        /// <summary>
        /// 繰り返し領域を件数分展開します。
        /// </summary>
        /// <param name="hensuu">変数Key</param>
        /// <param name="count">繰り返し件数</param>
        private void inputDataStringLoop(string hensuu, long count)
        {
            // 最後の項目の添え字を外す。
            FieldPath fieldPath = new FieldPath(hensuu);
            // The last segment loses any subscript it had, so 【A・B〈２〉】 becomes 【A・B】, the base
            // name from which the copies are numbered.
            fieldPath.Items[fieldPath.Items.Count - 1].Subscript = -1;

            long maxCount = count;
            // A negative count is treated as 0, so the area is removed and nothing is inserted.
            if (maxCount < 0) maxCount = 0;

            //繰り返し領域を探す。見付からなければ、変数Keyを残してその後ろから検索を続ける。
            if (SearchLoopStr().Found == false)
            {
                // With no enclosing 《》, the key is left unreplaced and scanning resumes after it.
                this.carretStart = this.carretEnd;
                return;
            }
            // The area's start is saved so the cursors can return to it after expansion, which
            // makes DoMerge rescan the inserted copies.
            int orgStart = this.carretStart;
            int orgEnd = this.carretEnd;

            //繰り返し領域の本文を取り出してから、領域全体を削除する。
            int startPosLoopArea = FindLoopAreaCopyStartPos(this.carretStart);
            // The body is the text between the first ｝ after 《 and the closing 》. For 《｛【L】｝【L・X】》
            // the body is 【L・X】, and the ｛【L】｝ header is dropped.
            if (startPosLoopArea >= 0 && startPosLoopArea < this.carretEnd)
            {
                string bodyText = GetText(startPosLoopArea + 1, this.carretEnd - 1);
                // The whole area, including 《 and 》, is removed before the copies are inserted at
                // its start.
                SetText(this.carretStart, carretEnd, "");
                //件数分、添え字を付けた本文を挿入する。
                for (long index = 0; index < maxCount; index++)
                {
                    // Each copy starts from a fresh clone, so only its own last subscript is set;
                    // three items give subscripts 1, 2 and 3.
                    FieldPath fieldPathTemp = fieldPath.Clone();
                    fieldPathTemp.Items[fieldPathTemp.Items.Count - 1].Subscript = (int)index + 1; // 添え字は1から付ける

                    // 末尾の】を除いた変数名で置換する
                    string strMatchReplacement = ReplaceFieldName(bodyText, fieldPath.Name.Substring(0, fieldPath.Name.Length - 1),
                        fieldPathTemp.Name.Substring(0, fieldPathTemp.Name.Length - 1));

                    //置換結果を挿入する
                    this.sb.Insert(this.carretStart, strMatchReplacement);

                    //挿入した文字列の後ろへカーソルを進める
                    this.carretEnd = this.carretStart + strMatchReplacement.Length;
                    // Each copy is inserted after the previous one, so the copies stay in item
                    // order.
                    this.carretStart = this.carretEnd;
                }
            }
            else
            {
                // 領域内に｝が無ければ、領域を残してその後ろから検索を続ける。
                this.carretStart = this.carretEnd;
                return;
            }

            //カーソルを元の位置に戻す。
            this.carretStart = orgStart;
            this.carretEnd = orgEnd;
        }

        /// <summary>
        /// 繰り返し本文の直前にある「｝」の位置を探します。
        /// </summary>
        /// <param name="startPos">検索開始位置</param>
        /// <returns>発見位置、見付からなければ-1</returns>
        private int FindLoopAreaCopyStartPos(int startPos)
        {
            return FindNext('｝', startPos);
        }

        /// <summary>
        /// With input 【A・B and replacement 【A・B〈１〉, 【A・B・C】 becomes 【A・B〈１〉・C】 and 【A・B】 becomes
        /// 【A・B〈１〉】, while 【A・BC】 is left unchanged.
        /// </summary>
        private string ReplaceFieldName(string work, string input, string replacement)
        {
            // 変数名の直後が・】『［の時だけ置換する（同じ文字で始まる別の変数名は置換しない）
            foreach (char next in "・】『［")
            {
                work = work.Replace(input + next, replacement + next);
            }
            return work;
        }

        /// <summary>
        /// 現在位置を囲む《》の繰り返し領域を探します。
        /// </summary>
        /// <returns>繰り返し領域の検索結果</returns>
        private SearchResult SearchLoopStr()
        {
            bool areaFound = false;

            //現在位置から前へ遡り、対応する《を探す
            int startPos = this.carretStart;
            // depth adds one for each 《 and subtracts one for each 》 while walking left. It is
            // called only for keys directly preceded by 《｛, so the walk stops at that 《, two
            // characters back, with startPos on it.
            int depth = 0;
            while (startPos >= 0)
            {
                int currentCheckPos = startPos - 1;
                string checkString = GetText(currentCheckPos, startPos);
                switch (checkString)
                {
                    case "《":
                        depth++;
                        break;
                    case "》":
                        depth--;
                        break;
                }

                startPos = currentCheckPos;
                if (depth == 1)
                {
                    break;
                }
            }

            // Walking right from just after 】, depth again counts 《 as +1 and 》 as -1, and -1
            // marks the matching 》. In 《｛【L】｝a《b》c》 the inner pair cancels out, and the last 》
            // closes the area.
            int endPos = this.carretEnd;
            if (depth == 1)
            {
                //現在位置から後ろへ進み、対応する》を探す
                depth = 0;
                while (endPos < this.sb.Length)
                {
                    int currentEndPos = endPos + 1;
                    string checkString = GetText(endPos, currentEndPos);
                    switch (checkString)
                    {
                        case "《":
                            depth++;
                            break;
                        case "》":
                            depth--;
                            break;
                    }

                    endPos = currentEndPos;
                    if (depth == -1)
                    {
                        break;
                    }
                }
            }

            // Only a matched pair moves the cursors, which then span the area from 《 through 》
            // with the end exclusive; otherwise the cursors stay unchanged.
            if (depth == -1)
            {
                this.carretStart = startPos;
                this.carretEnd = endPos;
                areaFound = true;
            }

            SearchResult ret = new SearchResult();
            ret.Found = areaFound;
            ret.Hensuu = "";

            return ret;
        }

        /// <summary>
        /// 検索結果を保持するクラスです。
        /// </summary>
        private class SearchResult
        {
            /// <summary>
            /// 変数Keyが見付かったか
            /// </summary>
            public bool Found
            {
                get;
                set;
            }

            /// <summary>
            /// TemplateEngine Key
            /// </summary>
            public string Hensuu
            {
                get;
                set;
            }

            /// <summary>
            /// 繰り返し領域の中にあるか
            /// </summary>
            public bool InLoop
            {
                get;
                set;
            }

            /// <summary>
            /// Trims whitespace and removes one leading 【 and one trailing 】, keeping subscripts
            /// and styles: 【A・B〈１〉】 gives A・B〈１〉.
            /// </summary>
            public string GetObjectPathExpr()
            {
                if (string.IsNullOrEmpty(this.Hensuu)) return string.Empty;

                string strKeyName = this.Hensuu.Trim();
                if (strKeyName.Length > 0 && strKeyName[0].Equals('【')) strKeyName = strKeyName.Substring(1);
                if (strKeyName.Length > 0 && strKeyName[strKeyName.Length - 1].Equals('】')) strKeyName = strKeyName.Substring(0, strKeyName.Length - 1);

                return strKeyName;
            }
        }
    }
}
