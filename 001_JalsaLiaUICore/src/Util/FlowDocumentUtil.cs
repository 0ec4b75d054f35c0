/*
 * Loads a FlowDocument from XAML in a stream and either prints it to a printer the user picks or
 * saves it as RTF. Both paths return silently when the loaded root is not a FlowDocument. Printing
 * wraps the document paginator with page size and margins. It tries the Windows 7 print path first
 * and falls back to an XPS document writer on the chosen queue.
 */
using Microsoft.Win32;

using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps;

namespace JalsaLia.UI.Core.Util
{
    /// <summary>
    /// FlowDocument の共通クラス
    /// </summary>
    public static class FlowDocumentUtil
    {

        public static void PrintFlowDcoument(Stream inputStream)
        {
            FlowDocument doc = XamlReader.Load(inputStream) as FlowDocument;
            if (doc == null)
                return;

            PrintDialog pdlg = new PrintDialog();
            if (pdlg.ShowDialog() == true)
            {
                // Values are in device-independent units; Width is subtracted once per side for
                // the column, so a printable width of 816 gives a ColumnWidth of 816 - 60 = 756.
                // Height is only passed on to DocumentPaginatorWrapper.
                Size pageMargin = new System.Windows.Size();
                pageMargin.Height = 80;
                pageMargin.Width = 30;

                doc.ColumnWidth = pdlg.PrintableAreaWidth - pageMargin.Width * 2;
                DocumentPaginator pg = ((IDocumentPaginatorSource)doc).DocumentPaginator;

                if (pg != null)
                {
                    pg = new DocumentPaginatorWrapper(pg, new System.Windows.Size(pdlg.PrintableAreaWidth, pdlg.PrintableAreaHeight), pageMargin);
                }

                if (pg != null)
                {
                    //--Windows7 にて、FlowDocument の印刷が途中で切れるのを回避する対策
                    var docForWin7 = new PrintDocumentForWin7();

                    // The XPS writer is used only when PrintFlowDocumentForWin7 reports that it
                    // did not print.
                    if (!docForWin7.PrintFlowDocumentForWin7(doc, pdlg.PrintQueue, pg))
                    {
                        //----docForWin7では印刷しなかった場合
                        var xpsw = PrintQueue.CreateXpsDocumentWriter(pdlg.PrintQueue);
                        if (null != xpsw)
                            xpsw.Write(pg);
                    }

                }
            }
        }

        public static void SaveToRTF(System.IO.Stream inputStream)
        {
            var dialog = new SaveFileDialog();
            dialog.Filter = "RTF Files (*.rtf)|*.rtf|All Files (*.*)|*.*";
            if (dialog.ShowDialog() == true)
                SaveToRTF(inputStream, dialog.FileName);
        }

        /// <summary>
        /// StreamWriter overwrites any existing rtfFile. The whole document is set to one fixed
        /// font before the range from ContentStart to ContentEnd is saved as RTF.
        /// </summary>
        public static void SaveToRTF(System.IO.Stream inputStream, string rtfFile)
        {
            FlowDocument doc = XamlReader.Load(inputStream) as FlowDocument;
            if (doc == null)
                return;

            doc.FontFamily = new FontFamily("ＭＳ ゴシック");

            // Create a TextRange around the entire document.
            TextRange documentTextRange = new TextRange(doc.ContentStart, doc.ContentEnd);

            using (var writer = new StreamWriter(rtfFile))
            {
                // Save the document as RTF.
                documentTextRange.Save(writer.BaseStream, DataFormats.Rtf, true);
            }
        }
    }
}
