/*
 * Opens a URI or file with the program the OS associates with it, behind a RoutedCommand whose
 * bound handlers are expected to call ExecuteLaunchBrowser.
 */
using TalbeRel.Logging;
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace JalsaLia.UI.Core.Util
{
    /// <summary>
    /// WebブラウザをOSに登録されているのものから起動して表示する
    /// </summary>
    /// <remarks>RoutedCommandを使用しているので、CommandBinding経由で実行して下さい</remarks>
    public static class ExternalWebBrowseCommands
    {
        /// <summary>ILog</summary>
        private static readonly ILog Log = Logger.GetLog(typeof(ExternalWebBrowseCommands));
        public static readonly RoutedCommand LaunchBrowser = new RoutedCommand();

        public static void ExecuteLaunchBrowser(object parameter)
        {
            try
            {
                string targetUri = "about:blank";
                // A null parameter opens about:blank, and any other object is passed as its
                // ToString() text; exceptions from Process.Start are logged and not rethrown.
                if (null != parameter)
                    targetUri = parameter.ToString();
                Process.Start(new ProcessStartInfo(targetUri));
            }
            catch ( Exception excp )
            {
                Log.Write( excp );
            }
        }
    }
}
