using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TalbeRel.Win32;

namespace TalbeRel.ProcessUtil
{
    public static class ProcessWindowUtil
    {
        /// <summary>
        /// Private message; a window that answers it with a non-zero result is taken to be this
        /// application's main window.
        /// </summary>
        private const int WM_IS_LEGAL_APP_ALIVE = 1296;
        private const int WM_CLOSE = 0x0010;

        /// <summary>
        /// Get all the processes running with given exe name
        /// </summary>
        /// <param name="exePath">Full path name of Windows app program</param>
        /// <returns>matched process(s)</returns>
        public static Process[] GetAppProcess(string exePath)
        {
            List<Process> list = new List<Process>();
            try
            {
                // Matched by process name first, then by full path compared through ToLower, so
                // copies of the same exe in other folders are excluded.
                Process[] matchProcess = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exePath));
                // A process whose MainModule can't be read is skipped, and the scan goes on with
                // the rest.
                foreach (Process p in matchProcess)
                {
                    // For some reason, p.MainModule may be inaccessible
                    try
                    {
                        if (p.MainModule.FileName.ToLower() == exePath.ToLower())
                        {
                            list.Add(p);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return list.ToArray();
        }

        public static IntPtr[] GetProcessTopWindows(Process process)
        {
            return new ProcessWindowChecker(process).GetTopWindows();
        }

        public static bool IsLegalAppMainWindow(IntPtr hWnd)
        {
            // SendMessage waits until the window has handled the message; a zero result means it
            // is not the target window.
            IntPtr dwRet = Win32API.SendMessage(hWnd,
                WM_IS_LEGAL_APP_ALIVE, 0, 0);
            if (dwRet == IntPtr.Zero)
            {
                return false;
            }
            // Wakeup message receiver
            Win32API.PostMessage(hWnd,
                WM_IS_LEGAL_APP_ALIVE, 1, 0);
            return true;
        }

        /// <summary>
        /// Get the final visible window owned by WindowsClient process
        /// </summary>
        public static GetLegalTopWindowResult GetLegalTopWindow(string exePath)
        {
            try
            {
                // Any exception ends the search and is reported as failure.
                Process[] matchedProcess = GetAppProcess(exePath);
                if (matchedProcess == null || matchedProcess.Count() == 0)
                {
                    return new GetLegalTopWindowResult(null, IntPtr.Zero, false);
                }
                IntPtr[] wins;
                foreach (Process process in matchedProcess)
                {
                    wins = GetProcessTopWindows(process);
                    if (wins == null || matchedProcess.Count() <= 0)
                    {
                        continue;
                    }
                    // Simplely assume that only 1 window is visible,
                    // it is the main window
                    foreach (IntPtr hWnd in wins)
                    {
                        // Hidden windows are skipped; the first visible window that answers the
                        // alive message is returned.
                        if (!Win32API.IsWindowVisible(hWnd))
                        {
                            continue;
                        }
                        if (IsLegalAppMainWindow(hWnd))
                        {
                            return new GetLegalTopWindowResult(process, hWnd, true);
                        }
                    }
                }
            }
            catch { }
            return new GetLegalTopWindowResult(null, IntPtr.Zero, false);
        }

        /// <summary>
        /// Restore window and Bring it to top most
        /// </summary>
        /// <param name="hWnd">window handle</param>
        /// <returns>if true is returned, Foreground Window is successfully set.</returns>
        public static bool WakeupWindow(IntPtr hWnd)
        {
            // A zero handle returns false without any Win32 call.
            if (hWnd == IntPtr.Zero)
            {
                return false;
            }
            // Restore from a minimized state
            if (Win32API.IsIconic(hWnd))
            {// minimized
                // Asynchronous, so the restore may still be in progress when SetForegroundWindow
                // runs.
                Win32API.ShowWindowAsync(hWnd, Win32API.ShowWindowEnum.SW_RESTORE);
            }
            // Windows can refuse the foreground change, and then false is returned.
            return Win32API.SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// maxWait is in seconds, polled in 500 ms steps: maxWait 3 allows 6 waits. With maxWait 0
        /// or less WM_CLOSE is still posted, but false is returned at once.
        /// </summary>
        public static bool CloseProcessMainWindow(Process process, IntPtr hWnd, int maxWait)
        {
            if (hWnd == IntPtr.Zero)
            {
                return false;
            }
            // IsWindowEnabled is false both for an invalid handle and for a disabled window;
            // either returns false here.
            bool windowEnabled = Win32API.IsWindowEnabled(hWnd);
            if (!windowEnabled) // invalid window or already closing
            {
                return false;
            }

            bool isTargetApp = false;
            // Check if the window receiver alive
            IntPtr lRet = Win32API.SendMessage(
                hWnd,
                WM_IS_LEGAL_APP_ALIVE,
                0,
                0);
            isTargetApp = lRet != System.IntPtr.Zero; // should be 1 if it's target process

            if (!isTargetApp)
            {
                return false;
            }

            try
            {
                Win32API.SetForegroundWindow(hWnd);
                int interval = 500;
                // Posted, not sent, so closing does not block this call; exit is detected by
                // polling the process.
                Win32API.PostMessage(hWnd, WM_CLOSE, 0, 0);
                for (int count = 0; count * interval < maxWait * 1000; count++)
                {
                    process.WaitForExit(interval);
                    if (process.HasExited)
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }
    }

    /// <summary>
    /// In the shown paths IsSuccess is true only together with a process and a non-zero handle.
    /// </summary>
    public class GetLegalTopWindowResult
    {
        public GetLegalTopWindowResult(Process targetProcess, IntPtr hWnd, bool success)
        {
            WindowHandle = hWnd;
            TargetProcess = targetProcess;
            IsSuccess = success;
        }

        public IntPtr WindowHandle { get; private set; }
        public Process TargetProcess { get; private set; }
        public bool IsSuccess { get; private set; }
    }
}
