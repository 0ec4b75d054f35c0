using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace TalbeRel.ProcessUtil
{
    /// <summary>
    /// Check whether given process has any window
    /// </summary>
    /// <remarks>
    /// Used to check whether these .net wrapper EXE files
    /// have their own windows before making sure its safe to close its host windows.
    /// </remarks>
    /// <see cref="http://www.devcod.com/question/21005821"/>
    public class ProcessWindowChecker
    {
        /// <summary>
        /// The callbacks report results through instance fields, so one instance must not run two
        /// enumerations at once.
        /// </summary>
        private Process _process = null;

        [DllImport("user32.dll")]
        private static extern UInt32 GetWindowThreadProcessId(IntPtr hWnd, ref UInt32 procId);

        private delegate int EnumerateWindowsCallback(IntPtr hWnd, int lParam);

        [DllImport("user32")]
        private static extern int EnumWindows(EnumerateWindowsCallback lpEnumFunc, int lParam);

        public ProcessWindowChecker(Process process)
        {
            _process = process;
        }

        // Callback function used to enumerate windows
        private IntPtr _hWnd = IntPtr.Zero;
        /// <summary>
        /// Returning 0 makes EnumWindows stop at the first top-level window found for the process.
        /// </summary>
        private int FindFirstProcessWindow(IntPtr hWnd, int lParam)
        {
            UInt32 procId = 0;
            // The return value is ignored; procId stays 0 for a handle that is no longer valid.
            GetWindowThreadProcessId(hWnd, ref procId);

            if (procId == _process.Id)
            {
                _hWnd = hWnd;
                return 0; // stop Enum
            }

            return 1; // continue Enum
        }
        
        /// <summary>
        /// Wait until windows is detected, or timeout
        /// </summary>
        /// <returns>true if exists</returns>
        public bool WaitWindowStart()
        {
            // Loops without delay or timeout until a window appears or the process exits,
            // occupying the calling thread for the whole wait.
            do
            {
                if (ExistWindow())
                {
                    return true;
                }
            } while (!_process.HasExited);
            return false;
        }

        /// <summary>
        /// Check whether any window belongs to given process
        /// </summary>
        /// <returns>true if exists</returns>
        private bool ExistWindow()
        {
            if (_process.HasExited)
            {
                return false;
            }
            // Reset before each enumeration so a handle from an earlier call is not reported
            // again.
            _hWnd = IntPtr.Zero;
            // The delegate only needs to live for this call, since EnumWindows does not keep the
            // callback after returning.
            EnumWindows(FindFirstProcessWindow, 0);
            if (_hWnd != IntPtr.Zero)
            {
                return true;
            }
            return false;
        }

        // Callback function used to enumerate windows
        private List<IntPtr> _hWndList = new List<IntPtr>();
        private int FindAllProcessWindow(IntPtr hWnd, int lParam)
        {
            UInt32 procId = 0;
            GetWindowThreadProcessId(hWnd, ref procId);

            if (procId == _process.Id)
            {
                _hWndList.Add(hWnd);
            }

            return 1; // continue Enum
        }

        /// <summary>
        /// Get all windows being controlled by given process
        /// </summary>
        /// <returns>handles of selected top-level windows</returns>
        public IntPtr[] GetTopWindows()
        {
            // Cleared first so repeated calls do not accumulate handles; an exited process yields
            // an empty array.
            _hWndList.Clear();
            if (!_process.HasExited)
            {
                EnumWindows(FindAllProcessWindow, 0);
            }
            return _hWndList.ToArray();
        }
    }
}
