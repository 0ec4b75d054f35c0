/*
 * Installs Office document-creation add-ins according to the mode picked in a menu window. The
 * "x64" mode extracts a bundled archive to a fixed folder, registers the .NET, VB6 and type
 * library components from its bin folder by running external tools, then copies Word and Excel
 * templates and a login INI file into place. The "x86" mode only copies the 32-bit templates and
 * an alternate login INI. Each step returns a bool that is combined into one result message. The
 * `-v` flag sets a shared verbose flag before any step runs, and every step reads it to show
 * progress boxes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using TalbeRel.Zip;
using Microsoft.Win32;

namespace Setup64
{
    public class AppMain
    {
        #region プライベート定数
        /// <summary>
        /// These names are looked up only under BASE_PATH\bin after extraction, and BASE_PATH is
        /// also the extraction target. BASE_PATH names a fixed drive, while getG2BasePath follows
        /// the system drive, so the two trees can land on different drives.
        /// </summary>
        static string REGIST_PRG_NAME = "RegAsm.exe";
        static string REGIST_DLL_NAME = "ValnoTo.dll";
        static string BASE_PATH = "C:\\Legal\\OfficePlugin";
        static string VB_DLL_NAME = "SolronorBase.dll";
        static string VB_REG_NAME = "regsvr32.exe";
        static string TLB_FILE_NAME = "SolronorCmnIf.tlb";
        static string TLB_EXE_NAME = "regTLB.exe";

        #endregion

        #region プロパティ

        /// <summary>
        /// Main sets this before any install step runs. When it is true, each step shows a modal
        /// message box that blocks until the user dismisses it.
        /// </summary>
        private static bool _verboseMode = false;
        #endregion

        [STAThread]
        public static void Main(string[] args)
        {
            // Every argument is checked, and an exact, case-sensitive "-v" anywhere turns verbose
            // mode on. All other arguments are ignored.
            foreach (var arg in args)
            {
                if (arg == "-v")
                {
                    _verboseMode = true;
                }
            }
            var win = new MenuWindow();
            // ShowDialog blocks until the window closes, and only then is Mode read. Any value
            // other than "x64" or "x86" falls to the default branch, and nothing is installed.
            win.ShowDialog();

            bool bOk;
            switch (win.Mode)
            {
                // The three steps run in this order because registration looks for files under
                // BASE_PATH\bin that only exist once the archive is extracted. All three run even
                // if one fails; the message says installed only when every step succeeded.
                case "x64":
                    // .NETコンポーネント配置
                    bOk = copyComponent();

                    // .NETコンポーネント登録
                    bOk &= registComponent();

                    // プラグイン配置
                    bOk &= copyPlugin();

                    MessageBox.Show("Mirosoft Office(64ビット) 用の書類作成プラグイン" + (bOk ? "をインストールしました" : "のインストールに失敗しました"),
                        "確認",
                        MessageBoxButton.OK,
                        bOk ? MessageBoxImage.Asterisk : MessageBoxImage.Error);
                    break;
                // This mode does no extraction or registration. It only copies files from the
                // Plugins folder beside the executable.
                case "x86":
                    // プラグイン登録（本体添付）
                    bOk = copyOriginalPlugin();

                    MessageBox.Show("Mirosoft Office(32ビット) 用の書類作成プラグイン" + (bOk ? "をインストールしました" : "のインストールに失敗しました"),
                        "確認",
                        MessageBoxButton.OK,
                        bOk ? MessageBoxImage.Asterisk : MessageBoxImage.Error);
                    break;

                default:
                    MessageBox.Show("処理を中止しました",
                        "確認",
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    break;
            }
            
        }

        /// <summary>
        /// コンポーネントの配置
        /// </summary>
        /// <returns></returns>
        private static bool copyComponent()
        {
            // Any exception from directory creation or extraction gives false without a message,
            // unlike the registration steps, which show the error text.
            try
            {
                // ファイルのコピー
                string src = Path.Combine(getAppStartupPath(), "archive.zip");
                string dst = BASE_PATH;
                if (!Directory.Exists(dst)) { Directory.CreateDirectory(dst); }
                // The archive must hold a bin folder with RegAsm.exe, ValnoTo.dll,
                // regsvr32.exe, SolronorBase.dll, regTLB.exe and SolronorCmnIf.tlb, because registComponent
                // looks only there.
                ZipUtil.ExtractZipAll(src, dst);
                if (_verboseMode)
                {
                    MessageBox.Show("コピー終了:" + dst);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// コンポーネントの登録
        /// </summary>
        /// <returns></returns>
        private static bool registComponent()
        {
            if (_verboseMode) {　MessageBox.Show("コンポーネント登録スタート"); }
            // ファイルのチェック
            string bin = Path.Combine(BASE_PATH, "bin");
            string asmPath = Path.Combine(bin, REGIST_DLL_NAME);
            // A missing DLL or RegAsm returns false before any tool runs, so the VB6 and type
            // library steps are skipped as well.
            if (File.Exists(asmPath) == false) { return false; }
            string regPath = Path.Combine(bin, REGIST_PRG_NAME);
            if (File.Exists(regPath) == false) { return false; }
            if (_verboseMode)
            {
                MessageBox.Show("ファイルチェック終了");
            }

            // .NETコンポーネントの登録（コンポーネントによって結果が異なる）
            string arg;
            try
            {
                // RegAsm runs twice. The first call registers the assembly with its file path, and
                // the second exports a type library.
                arg = String.Format(" /codebase \"{0}\"", asmPath);
                // Each tool is awaited and a non-zero exit code counts as a failed registration.
                if (runTool(regPath, arg) == false) { return false; }
                string tlbName = Path.GetFileNameWithoutExtension(asmPath);
                // The assembly path is not quoted in this argument, unlike the /codebase call, so
                // it depends on BASE_PATH containing no spaces. The .tlb name comes from the DLL
                // name, e.g. ValnoTo.dll gives ValnoTo.tlb.
                arg = String.Format("{0} /tlb:\"{1}.tlb\"", asmPath, tlbName);
                // The .tlb name has no folder, so the folder it is written to depends on RegAsm's
                // working directory.
                if (runTool(regPath, arg) == false) { return false; }
                if (_verboseMode)
                {
                    MessageBox.Show("Regist:" + asmPath);
                }
            }
            catch
            {
                // An exception here, for example from Process.Start, returns false with no message
                // and skips the VB6 and type library steps, unlike the later steps, which report
                // and continue.
                return false;
            }

            // ＶＢ６アダプタのレジスト
            // A failure in this step or the type library step makes the result false, but the
            // other step still runs.
            bool bRet = true;
            // The same variables are reused for regsvr32 and the VB6 DLL. Neither file is checked
            // first, so a missing tool shows up as an exception from Process.Start, which is
            // caught and shown below.
            asmPath = Path.Combine(bin, VB_DLL_NAME);
            regPath = Path.Combine(bin, VB_REG_NAME);
            try
            {
                // /s makes regsvr32 run silently, so its failure is seen only through its exit
                // code.
                arg = String.Format(" /s {0}", asmPath);
                bRet &= runTool(regPath, arg);
                if (_verboseMode)
                {
                    MessageBox.Show("Regist:" + asmPath);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("登録失敗:" + asmPath + "\n" + ex.Message);
                bRet = false;
            }
            // 型ライブラリ登録
            var tlbPath = Path.Combine(bin, TLB_FILE_NAME);
            regPath = Path.Combine(bin, TLB_EXE_NAME);
            try
            {
                // The tool gets the .tlb path as its only argument, unquoted.
                arg = tlbPath;
                bRet &= runTool(regPath, arg);
                if (_verboseMode)
                {
                    // The verbose message shows the tool path rather than the .tlb path.
                    MessageBox.Show("Regist:" + regPath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("登録失敗:" + tlbPath + "\n" + ex.Message);
                bRet = false;
            }
            // プラグレジスト処理は別の場所
            return bRet;
        }
        /// <summary>
        /// プラグインの配置
        /// </summary>
        /// <returns></returns>
        private static bool copyOriginalPlugin()
        {
            // bRet starts true, and each copyFile result is ANDed into it, so a failed copy lets
            // later copies continue. A missing source file instead returns false at once and skips
            // every remaining copy.
            bool bRet = true;
            try
            {
                // ＶＢ本体の格納場所
                var pluginPath = getPluginPath();

                // Wordプラグインの配置
                string sourcePath = Path.Combine(getAppStartupPath(), "Plugins\\nagomi32.dot");

                if (File.Exists(sourcePath) == false){return false; }

                string targetPath = Path.Combine(pluginPath, "word\\startup\\nagomi.dot");
                bRet &= copyFile(sourcePath, targetPath);

                if (_verboseMode)
                {
                    MessageBox.Show("プラグイン登録:" + targetPath);
                }

                // Excelプラグインの配置
                sourcePath = Path.Combine(getAppStartupPath(), "Plugins\\nagomi32.xla");

                if (File.Exists(sourcePath) == false) { return false; }

                targetPath = Path.Combine(pluginPath, "excel\\xlstart\\nagomi.xla");
                bRet &= copyFile(sourcePath, targetPath);

                if (_verboseMode)
                {
                    MessageBox.Show("プラグイン登録:" + targetPath);
                }

                // 起動時に表示される認証ダイアログのＩＮＩファイルを書き換える（アクセスファイルの後退）
                sourcePath = Path.Combine(getAppStartupPath(), "Plugins\\Login_org.ini");

                if (File.Exists(sourcePath) == false) { return false; }

                // Login_org.ini is written over Login.ini under the Staff profile folder,
                // replacing any file already there.
                targetPath = Path.Combine(getG2OrgFilesPath(), "Profile\\Module\\Staff\\Login.ini");
                bRet &= copyFile(sourcePath, targetPath);

                if (_verboseMode)
                {
                    MessageBox.Show("起動時設定ファイルの更新:" + targetPath);
                }
            }
            catch
            {
                return false;
            }

            return bRet;
        }
        /// <summary>
        /// プラグインの配置（ＣＯＭプロキシ用）
        /// </summary>
        /// <returns></returns>
        private static bool copyPlugin()
        {
            // This follows the same pattern as copyOriginalPlugin: a failed copy is remembered in
            // bRet while later copies still run, and a missing source returns false at once.
            bool bRet = true;
            try
            {
                // 提供プログラムのテンプレートの場所
                var orgFile = Path.Combine(getG2OrgFilesPath(), "SysData\\Plugin");

                // Wordプラグインの配置
                string sourcePath = Path.Combine(getAppStartupPath(), "Plugins\\nagomi.dot");

                if (File.Exists(sourcePath) == false) { return false; }

                string targetPath = Path.Combine(getPluginPath(), "word\\startup\\nagomi.dot");
                bRet &= copyFile(sourcePath, targetPath);

                if (_verboseMode)
                {
                    MessageBox.Show("プラグイン登録:" + targetPath);
                }

                // The same source file is also copied into OrgFiles\SysData\Plugin. This second
                // copy goes ahead even if the first copyFile returned false; that failure is still
                // returned at the end.
                string orgPluginPath = Path.Combine(orgFile, "nagomi.dot");

                if (File.Exists(sourcePath) == false) { return false; }

                bRet &= copyFile(sourcePath, orgPluginPath);

                if (_verboseMode)
                {
                    MessageBox.Show("プラグインファイル配置:" + orgPluginPath);
                }

                // Excelプラグインの配置
                sourcePath = Path.Combine(getAppStartupPath(), "Plugins\\nagomi.xla");

                if (File.Exists(sourcePath) == false) { return false; }

                targetPath = Path.Combine(getPluginPath(), "excel\\xlstart\\nagomi.xla");
                bRet &= copyFile(sourcePath, targetPath);

                if (_verboseMode)
                {
                    MessageBox.Show("プラグイン登録:" + targetPath);
                }

                orgPluginPath = Path.Combine(orgFile, "nagomi.xla");

                if (File.Exists(sourcePath) == false) { return false; }

                bRet &= copyFile(sourcePath, orgPluginPath);

                if (_verboseMode)
                {
                    MessageBox.Show("プラグインファイル配置:" + orgPluginPath);
                }

                // 起動時に表示される認証ダイアログのＩＮＩファイルを書き換える
                sourcePath = Path.Combine(getAppStartupPath(), "Plugins\\Login.ini");

                if (File.Exists(sourcePath) == false) { return false; }

                targetPath = Path.Combine(getG2OrgFilesPath(), "Profile\\Module\\Staff\\Login.ini");
                bRet &= copyFile(sourcePath, targetPath);

                if (_verboseMode)
                {
                    MessageBox.Show("起動時設定ファイルの更新:" + targetPath);
                }
            }
            catch
            {
                return false;
            }
    
            return bRet;
        }

        /// <summary>
        /// This returns false instead of throwing when the source is missing, when the target
        /// folder cannot be created or when the copy fails. Callers depend on that so they can keep
        /// going after a failed copy.
        /// </summary>
        private static bool copyFile(string sourceFile, string targetFile)
        {
            if (File.Exists(sourceFile) == false)
            {
                return false;
            }

            string targetFolder = Path.GetDirectoryName(targetFile);

            if (Directory.Exists(targetFolder) == false)
            {
                try
                {
                    // CreateDirectory also creates any missing parent folders, such as a Startup
                    // folder under a new Word folder.
                    Directory.CreateDirectory(targetFolder);
                }
                catch
                {
                    return false;
                }
            }


            try
            {
                // Overwrite is true, so running setup again replaces files that are already
                // installed.
                File.Copy(sourceFile, targetFile, true); 
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs a registration tool and waits for it; a zero exit code is success.
        /// </summary>
        private static bool runTool(string toolPath, string arg)
        {
            // If the tool cannot be started, Process.Start throws; the exception is not caught
            // here, and each caller handles it in its own way.
            using (var proc = Process.Start(toolPath, arg))
            {
                // WaitForExit has no timeout, so setup blocks until the tool ends. ExitCode can
                // only be read after that.
                proc.WaitForExit();
                return proc.ExitCode == 0;
            }
        }

        /// <summary>
        /// This is the folder of the running executable. archive.zip and the Plugins folder are
        /// resolved against it, so they must sit beside the setup program.
        /// </summary>
        private static string getAppStartupPath()
        {
            var path = String.Empty;
            try
            {
                path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return path;
            }
            catch
            {

            }
            // If getting the location throws, the initial String.Empty is returned.
            return path;
        }

        private static string getPluginPath()
        {
            // This is the roaming AppData folder. The Word\Startup and
            // Excel\XLSTART folders under it are the per-user folders that Office loads add-ins
            // from at startup.
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Path.Combine(appData, "Microsoft");
        }

        /// <summary>
        /// This folder holds both the SysData\Plugin template copies and the
        /// Profile\Module\Staff\Login.ini target.
        /// </summary>
        private static string getG2OrgFilesPath()
        {
            return Path.Combine(getG2BasePath(), "OrgFiles");
        }

        private static string getG2DataPath()
        {
            return Path.Combine(getG2BasePath(), "Data");
        }

        /// <summary>
        /// The drive comes from the system directory. For example, with "C:\Windows\system32" the
        /// root is "C:\", which gives "C:\Legal\Nagomi".
        /// </summary>
        private static string getG2BasePath()
        {
            var root = Path.GetPathRoot(Environment.SystemDirectory);
            return Path.Combine(root, "Legal\\Nagomi");
        }

        /// <summary>
        /// レジストリ読み込み
        /// </summary>
        /// <param name="subKeyPath"></param>
        /// <param name="valueName"></param>
        /// <returns></returns>
        public static object ReadRegistryValue(RegistryKey baseKey, string subKeyPath, string valueName)
        {
            // The empty string is returned whenever the key or value cannot be read. The result is
            // typed object but always holds a string.
            string value = string.Empty;
            RegistryKey key = null;

            try
            {
                // キー
                key = baseKey.OpenSubKey(subKeyPath, false);

                //バリュー
                if (key != null)
                {
                    // GetValue returns null for a missing value, so ToString throws, the catch
                    // below swallows it, and the empty string is returned.
                    value = key.GetValue(valueName).ToString();
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // The key is closed in finally, so it is released whether or not the read
                // succeeded.
                if (key != null)
                {
                    key.Close();
                }
            }

            return value;
        }
    }
}
