/*
 * Exports a collection by choosing the CSV or Excel writer from FormatType, letting it write a
 * fresh file in the temp folder, then copying that file to the requested path. Errors while
 * replacing the destination are reported as a general Exception with a fixed message.
 */
using System;
using System.IO;
using TalbeRel.Excel.Format;

namespace TalbeRel.Excel
{
    public class ExcelExportUtil
    {
        /// <summary>
        /// 指定形式でファイルを出力する
        /// </summary>
        /// <param name="type">出力形式</param>
        /// <param name="path">excel生成先</param>
        /// <param name="cis">ｶﾗﾑ情報</param>
        /// <param name="itr">ｺﾚｸｼｮﾝ</param>
        public static void Create(FormatType type, String path, ColInfSet cis, System.Collections.IEnumerator itr)
        {
            // Without a page setter the Excel writer gets no ViewHeader.
            Create(type, path, cis, itr, null);
        }

        /// <summary>
        /// pagesetter使いたい時用
        /// </summary>
        /// <param name="type"></param>
        /// <param name="path"></param>
        /// <param name="cis"></param>
        /// <param name="itr"></param>
        /// <param name="pagesetter"></param>
        public static void Create(FormatType type, String path, ColInfSet cis, System.Collections.IEnumerator itr, XlsPageSetter pagesetter)
        {

            // A GUID name gives each export its own temp file; the .xls extension is used for both
            // formats.
            var tmpPath = Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString() + ".xls");
            //新たに作成

            switch (type)
            {
                case FormatType.CSV:
                    //CSVクリエイト
                    CSVCreater.Instance.Execute(tmpPath, cis, itr);
                    break;

                case FormatType.Excel:
                    var creator = new ExcelCreater();
                    // Instance on the new object returns a separate ExcelCreater created for it;
                    // ViewHeader must be set on that same object before Execute.
                    var xlsCreator = creator.Instance;
                    //ページセッター使用する場合は、
                    if (pagesetter != null)
                    {
                        if (pagesetter.Header != null)
                        {
                            // Only the page setter's Header is used; a null Header leaves
                            // ViewHeader unset.
                            xlsCreator.ViewHeader = pagesetter.Header;
                        }
                    }

                    xlsCreator.Execute(tmpPath, cis, itr);

                    break;
            }

            // The destination is checked only after the temp file is written; a bare file name
            // with no directory part is rejected along with null or empty.
            if(string.IsNullOrEmpty(path) || string.IsNullOrEmpty(Path.GetDirectoryName(path)))
            {
                throw new Exception("保存パスが指定されていません。");
            }

            //変数に保管しておいたパスに移動
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                // Copy then delete rather than a move; any error in these steps is replaced by a
                // new Exception that does not carry the original.
                File.Copy(tmpPath, path);
                File.Delete(tmpPath);
            }
            catch
            {
                throw new Exception("保存中にエラーが発生しました。");
            }
        }

    }
}
