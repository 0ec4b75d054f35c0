/*
 * Reports the running Windows version as one integer for version comparisons.
 */
using System;

namespace JalsaLia.UI.Core.Util
{
    /// <summary>
    /// Windows のシステム情報を取得するクラス
    /// </summary>
    public static class WindowsAPI
    {
        /// <summary>
        /// OSのバージョンを「メジャー×100＋マイナー」で取得します（XPは501、Vistaは600）。
        /// Windows NT系でない場合は0を返します。
        /// </summary>
        public static int GetSystemOSVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT)
            {
                return 0;
            }
            // Example: version 6.1 gives 6*100+1 = 601, so a check such as >= 600 covers Vista and
            // later.
            return os.Version.Major * 100 + os.Version.Minor;
        }
    }
}
