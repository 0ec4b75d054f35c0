/*
 * Prints WPF fixed and flow documents, either through the normal print path or, when IsWin7sp1
 * holds, by saving the document as a temporary XPS file and handing it to XpsPrintDocument.exe
 * next to this assembly. IsWin7sp1 picks the route on every call, first from an XML switch file in
 * the temp folder and then from the OS version. The temporary file is written and its package
 * closed before the helper runs, and it is deleted after the helper exits. A marker file turns on
 * a prompt that shows the temp path and lets the print be skipped.
 */
using System;
using System.Linq;
using System.Windows.Documents;
using System.Printing;
using System.Windows.Controls;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Windows;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Xml.XPath;
using System.Windows.Xps.Serialization;
using System.IO.Packaging;

namespace JalsaLia.UI.Core.Util
{
    /// <summary>
    /// Win7用印刷ユーティリティ。
    /// </summary>
    public class PrintDocumentForWin7
    {

        /// <summary>
        /// Each read builds a new object, so a PrinterName set through one Instance is not seen
        /// through the next.
        /// </summary>
        public static PrintDocumentForWin7 Instance
        {
            get
            {
                return new PrintDocumentForWin7();
            }
        }

        /// <summary>
        /// Passed as the job description when the dialog prints a flow document.
        /// </summary>
        public string ObjectName { 
            get{ 
                return "SolronorPrintDocument";
            } 
        }

        /// <summary>
        /// When this is empty the helper gets no printer argument; PrintFlowDocumentForWin7 sets it
        /// to the full name of the chosen queue.
        /// </summary>
        private string _printerName = string.Empty;
        public string PrinterName
        {
            get
            {
                return _printerName;

            }
            set
            {
                _printerName = value;
            }
        }


        public bool IsWin7sp1
        {
            get
            {
                bool bWin7sp1 = false;

                // The switch file is <temp>\Legal\xpsPrintDocument.xml. A no_xpsprint element
                // anywhere in it forces false and wins over an xpsprint element, which forces
                // true.
                string xmlpath = Path.Combine(Path.GetTempPath(), "Legal");
                xmlpath = Path.Combine(xmlpath, "xpsPrintDocument.xml");
                if (File.Exists(xmlpath))
                {
                    try
                    {
                        var settings = new System.Xml.XmlReaderSettings();
                        settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                        settings.XmlResolver = null;
                        using (var reader = System.Xml.XmlReader.Create(xmlpath, settings))
                        {
                            var xDoc = System.Xml.Linq.XDocument.Load(reader);
                            if (xDoc != null)
                            {
                                if (xDoc.Descendants("no_xpsprint").Count() > 0)
                                {
                                    return false;
                                }
                                else if (xDoc.Descendants("xpsprint").Count() > 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    catch
                    { 
                    }
                }


                // Reached when the switch file is absent, cannot be read, or has neither element.
                // Version 6.1 counts only with a non-empty service pack string, 6.2 counts with or
                // without one, and any other version gives false.
                if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1)
                {
                    if (Environment.OSVersion.ServicePack.ToLower().Length > 0)
                    {
                        bWin7sp1 = true;
                    }
                }
                else if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 2)
                {
                    //sp1の有無に関係なく
                    bWin7sp1 = true;
                }

                return bWin7sp1;
            }
        }

        /// <summary>
        /// Runs XpsPrintDocument.exe from this assembly's folder. The quoted XPS path is the first
        /// argument, and the quoted PrinterName is the second when one is set. Returns false when
        /// the XPS file is missing or the helper could not be run.
        /// </summary>
        private bool PrintXPSForWin7sp1(string xpsPath)
        {
            try
            {
                string exepath = GetAssemblyPath();
                // The helper has to be in the same folder as this assembly's file.
                exepath = Path.Combine(Path.GetDirectoryName(exepath), "XpsPrintDocument.exe");
                if (File.Exists(xpsPath))
                {
                    string arg = string.Empty;
                    arg = "\"" + xpsPath + "\"";
                    if (!string.IsNullOrEmpty(_printerName))
                    {
                        arg += " \"" + _printerName + "\"";
                    }
                    using (Process p = Process.Start(exepath, arg))
                    {
                        // This blocks until the helper exits, so the caller can delete the XPS
                        // file afterwards. The exit code is not read, so true comes back once the
                        // helper has exited.
                        p.WaitForExit();
                    }
                    return true;
                }
            }
            catch
            { 
            }
            // Reached when the XPS file does not exist or starting the helper throws, for example
            // when the executable is absent.
            return false;
        }

        private string GetAssemblyPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }

        private bool IsDebug { 
            get {
                // Debug mode is on only while this marker file exists, and the check runs on each
                // print.
                string path = @"c:\Legal\PrintDocumentDebug.dat";
                if (File.Exists(path))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 固定ドキュメントを印刷
        /// </summary>
        /// <param name="doc"></param>
        public void PrintFixedDocument(FixedDocument doc)
        {

            // No exception is caught in this method, so a failure while writing the XPS package or
            // opening the print server reaches the caller.
            if (IsWin7sp1)
            {
                //一時ファイルを作成

                string fPath = Path.Combine( Path.GetTempPath() ,  Guid.NewGuid().ToString() + ".xps" ) ;

                // The package and the document are disposed before printing, so the XPS file is
                // complete and closed when the helper opens it.
                using (Package package = Package.Open(fPath, FileMode.Create))
                {
                    using (XpsDocument xpsDocument = new XpsDocument(package, System.IO.Packaging.CompressionOption.Normal))
                    {
                        XpsDocumentWriter xpsdw = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                        xpsdw.Write(doc);
                    }
                }

                //印刷処理
                if (IsDebug)
                {
                    // In debug mode the temp path is shown and answering No skips printing; the
                    // file is deleted either way.
                    if (MessageBox.Show("print?" + fPath , "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        PrintXPSForWin7sp1(fPath);
                    }
                }
                else
                {
                    PrintXPSForWin7sp1(fPath);
                }
                //一時ファイルを削除

                if (File.Exists(fPath))
                {
                    File.Delete(fPath);
                }
            }
            else
            {
                using (LocalPrintServer ps = new LocalPrintServer())
                using (PrintQueue pq = ps.DefaultPrintQueue)
                {
                    PrintDocumentImageableArea area = null;

                    // This static overload shows the print dialog and returns null when the user
                    // cancels, in which case nothing is printed.
                    XpsDocumentWriter xpsdw = PrintQueue.CreateXpsDocumentWriter(ref area);
                    if (xpsdw != null)
                    {
                        xpsdw.Write(doc);
                    }
                }
            }
        }



        /// <summary>
        /// FlowDocumentを印刷
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="bSetPaginator"></param>
        public void PrintFlowDocument(FlowDocument doc, bool bSetPaginator)
        {
            try
            {


                PrintDialog printDialog = new PrintDialog();
                // Cancelling the dialog prints nothing; comparing with true also covers a null
                // result.
                if (true == printDialog.ShowDialog())
                {
                    DocumentPaginator paginator = ((IDocumentPaginatorSource)doc).DocumentPaginator;

                    if (bSetPaginator)
                    {
                        // The page size comes from the chosen ticket in units of 1/96 inch. A
                        // ticket whose media size has no width or height throws here and ends in
                        // the message box.
                        var printableSize = new Size(
                            printDialog.PrintTicket.PageMediaSize.Width.Value,
                            printDialog.PrintTicket.PageMediaSize.Height.Value);

                        // The margin is 70 units on every side. The column width removes both side
                        // margins, so a page 816 units wide gets 816 - 140 = 676.
                        var pageHeaderFooterMargin = new Thickness(70.0);

                        doc.ColumnWidth = printableSize.Width - (pageHeaderFooterMargin.Left + pageHeaderFooterMargin.Right);
                        paginator = new PD_DocumentPaginatorWrapper(paginator, printableSize, pageHeaderFooterMargin);
                    }

                    // The dialog prints only when the helper path is not taken or did not print. Any
                    // exception here shows a message box instead.
                    if (!PrintFlowDocumentForWin7(doc, printDialog.PrintQueue, paginator))
                    {
                        printDialog.PrintDocument(paginator, ObjectName);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("印刷中にエラーが発生しました。\n\n" + ex.Message);
            }
        }


        /// <summary>
        /// win7sp1現時点でのMicrosoftの印刷処理では３倍レイアウトとなってしまう為
        /// FlowDocumentの現時点でのページ溜りを解決する為に一旦xpsファイルを作成番外、
        /// xpsファイルを直接印刷する方法を取る。
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="printQueue"></param>
        /// <param name="paginator"></param>
        /// <returns></returns>
        public bool PrintFlowDocumentForWin7(FlowDocument doc , PrintQueue printQueue ,DocumentPaginator paginator)
        {
            // Returns true once the helper has printed, or the debug prompt declined it. A helper
            // that could not run, or any exception before printing, gives false, so the caller
            // prints through the dialog instead.
            bool printed = false;
            try
            {
                // When IsWin7sp1 is false nothing is written and false comes back, which leaves
                // printing to the caller.
                if (IsWin7sp1)
                {
                    // Points the helper at the queue chosen in the dialog; the value stays set on
                    // this object after the call.
                    PrinterName = printQueue.FullName;

                    string fPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xps");

                    using (Package package = Package.Open(fPath, FileMode.Create))
                    {
                        using (XpsDocument xpsDocument = new XpsDocument(package, System.IO.Packaging.CompressionOption.Normal))
                        {
                            // Serialization goes through the given paginator and not the document,
                            // so a wrapper's page size and margins end up in the file. The false
                            // argument turns batch mode off.
                            XpsSerializationManager rsm = new XpsSerializationManager(new XpsPackagingPolicy(xpsDocument), false);

                            rsm.SaveAsXaml(paginator);
                        }
                    }

                    //印刷処理
                    if (IsDebug)
                    {
                        // Preset to true before the prompt; only a Yes answer replaces it with the
                        // helper's result.
                        printed = true;
                        if (MessageBox.Show("print?" + fPath, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            printed = PrintXPSForWin7sp1(fPath);
                        }
                    }
                    else
                    {
                        printed = PrintXPSForWin7sp1(fPath);
                    }
                    //一時ファイルを削除

                    if (File.Exists(fPath))
                    {
                        File.Delete(fPath);
                    }

                    return printed;
                }
            }
            catch
            { 
            }

            // A failed delete after printing still reports the print, so it is not repeated.
            return printed;       
        }



        public void PrintXps(string path)
        {
            // The given file is printed to whatever PrinterName holds and is not deleted. Failures
            // are swallowed and the result is dropped, so the caller cannot tell whether it
            // printed.
            PrintXPSForWin7sp1(path);
        }
    }


}
