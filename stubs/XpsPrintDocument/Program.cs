// Stand-in for XpsPrintDocument.exe, the helper program that 001_JalsaLiaUICore's
// Util/PrintDocumentForWin7.cs starts from the folder of JalsaLia.UI.Core.dll (the original is not
// in the repository). Usage: XpsPrintDocument.exe "<xps file>" ["<printer full name>"].
// It prints the XPS file with System.Printing to the named printer, or to the default printer
// when none is named, and returns 0 once the job is spooled.
using System;
using System.IO;
using System.Linq;
using System.Printing;

namespace XpsPrintDocument
{
    static class Program
    {
        // PrintQueue.AddJob with fastCopy=false must run on an STA thread.
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: XpsPrintDocument \"<xps file>\" [\"<printer full name>\"]");
                return 1;
            }
            string xpsPath = Path.GetFullPath(args[0]);
            string printerName = args.Length > 1 ? args[1] : null;
            if (!File.Exists(xpsPath))
            {
                Console.Error.WriteLine("XPS file not found: " + xpsPath);
                return 1;
            }

            try
            {
                using (LocalPrintServer server = new LocalPrintServer())
                {
                    PrintQueue queue;
                    if (string.IsNullOrEmpty(printerName))
                    {
                        queue = LocalPrintServer.GetDefaultPrintQueue();
                    }
                    else
                    {
                        // The caller passes PrintQueue.FullName: "name" for a local printer,
                        // "\\server\name" for a connected network printer.
                        queue = server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections })
                            .FirstOrDefault(q => string.Equals(q.FullName, printerName, StringComparison.OrdinalIgnoreCase));
                    }
                    if (queue == null)
                    {
                        Console.Error.WriteLine("printer not found: " + printerName);
                        return 2;
                    }

                    using (queue)
                    {
                        // fastCopy=false: the pages are checked and rendered for the printer's
                        // driver, and the call returns once the whole document is spooled, so
                        // the caller may delete the file afterwards.
                        queue.AddJob(Path.GetFileName(xpsPath), xpsPath, false);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 3;
            }
        }
    }
}
