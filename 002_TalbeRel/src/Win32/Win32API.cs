/*
 * Declares P/Invoke signatures for user32 functions that check whether a window is visible,
 * minimised or enabled, restore it, bring it to the front, and send or post messages to it.
 */
using System;
using System.Runtime.InteropServices;

namespace TalbeRel.Win32
{
    /// <summary>
    /// user32の関数宣言
    /// </summary>
    public static class Win32API
    {
        public enum ShowWindowEnum
        {
            /// <summary>
            /// Passed as nCmdShow to restore a minimised window to its previous size and position.
            /// </summary>
            SW_RESTORE = 9,
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// The Async variant hands the request to the window's own thread instead of waiting for
        /// it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, ShowWindowEnum nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowEnabled(IntPtr hWnd);
    }
}
