// OfficeMacro: Word/Excel のマクロの代わりに ValnoTo.DocumentAdapter を呼ぶ例（COM を経由せず直接参照する）
//   OfficeMacro.exe GetValue    <文書のパス> <変数>...
//   OfficeMacro.exe EditValue   <文書のパス> <変数> [今の値]
//   OfficeMacro.exe SelectValue <文書のパス>
using System;
using System.IO;
using JalsaLia.UI.ValnoTo;

namespace OfficeMacro
{
    class Program
    {
        static int Main(string[] args)
        {
            // With no command or no document path, it prints the usage line and exits with 2, the
            // same code as an unknown command.
            if (args.Length < 2)
            {
                Console.WriteLine("OfficeMacro.exe GetValue|EditValue|SelectValue <文書のパス> [<変数>...]");
                return 2;
            }

            // マクロは文書のフルパスを渡す（データは文書と同じフォルダから読まれる）
            IDocumentAdapter adapter = new DocumentAdapter();
            // A relative path is resolved against the current directory, so it names the same
            // document key as the full path a macro passes.
            string keyString = Path.GetFullPath(args[1]);
            string value = string.Empty;
            int rc;

            switch (args[0])
            {
                case "GetValue":
                    // Arguments from index 2 on are variables, each looked up and printed with its
                    // return code. value is not reset between them, so each call starts from what
                    // the previous call left in it.
                    for (int i = 2; i < args.Length; i++)
                    {
                        rc = adapter.GetValue(keyString, args[i], ref value);
                        Console.WriteLine(args[i] + "\t" + rc + "\t" + value);
                    }
                    // Exit code 0 only means the command was recognised. Each call's rc is
                    // printed, not returned.
                    return 0;
                case "EditValue":
                    value = args.Length > 3 ? args[3] : string.Empty;
                    // The optional fourth argument seeds value as the current value, and a missing
                    // variable name is passed as an empty string.
                    rc = adapter.EditValue(keyString, args.Length > 2 ? args[2] : string.Empty, ref value);
                    Console.WriteLine(rc + "\t" + value);
                    return 0;
                case "SelectValue":
                    rc = adapter.SelectValue(keyString, ref value);
                    Console.WriteLine(rc + "\t" + value);
                    return 0;
            }
            Console.WriteLine("不明な呼び出し: " + args[0]);
            return 2;
        }
    }
}
