/*
 * Times named actions with stopwatches, grouped into sessions, and builds a text report of counts,
 * total milliseconds and floor averages. All state is static: a current session and a list of
 * closed sessions. Starting a session, closing one, producing a report and clearing each close the
 * current session first. Closing moves the session to the list only if it recorded any action, and
 * a fresh session takes its place. Start and Stop calls go to whichever session is current.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using TalbeRel.IO;

namespace TalbeRel
{
    /// <summary>
    /// The session-based profiler
    /// 
    /// <remarks>
    /// should only be used for debug
    /// </remarks>
    /// </summary>
    public static class StressProfiler
    {
        public class SessionProfiler
        {
            string _name = string.Empty;
            /// <summary>
            /// Keyed by the lower-cased action name, so Load and load share one profiler, reported
            /// under the spelling of the first call.
            /// </summary>
            Dictionary<string, ActionProfiler> _slot = new Dictionary<string, ActionProfiler>();

            public SessionProfiler(string sessionName)
            {
                _name = sessionName;
            }

            public bool IsEmpty { get { return _slot.Count == 0; } }

            public void Start(string actionName)
            {
                getAction(actionName).Start();
            }

            public void Stop(string actionName)
            {
                getAction(actionName).Stop();
            }

            /// <summary>
            /// Creates the profiler on first use, so even a Stop on an unknown name adds an entry
            /// with zero runs.
            /// </summary>
            private ActionProfiler getAction(string actionName)
            {
                string action = actionName.ToLower();
                if (!_slot.ContainsKey(action))
                {
                    _slot.Add(action, new ActionProfiler(actionName));
                }
                return _slot[action];
            }

            /// <summary>
            /// Writes one line per action in dictionary order, then a blank line and a SUBTOTAL
            /// line summing all runs and times. Example: action a with 2 runs over 300 ms and
            /// action b with 1 run over 150 ms give SUBTOTAL (3) 450 with AVG 150.
            /// </summary>
            public string Report()
            {
                string ret = "---- " + _name + " ----\n";
                ActionContext total = new ActionContext();
                total.Name = "SUBTOTAL";
                foreach (ActionProfiler p in _slot.Values)
                {
                    ret += (p.Report() + "\n");
                    total.Add(p);
                }
                ret += ("\n" + total.Report() + "\n\n");
                return ret;
            }
        }

        private interface IActionContext
        {
            string Name { get; }
            int Count { get; }
            TimeSpan TotalCost { get; }
            double Average { get; }
            string Report();
        }

        private class ActionContext : IActionContext
        {
            public string Name { get; set; }

            public int Count { get; set; }

            public TimeSpan TotalCost { get; set; }

            /// <summary>
            /// Average is total milliseconds over runs, rounded down: 1000 ms over 3 runs gives
            /// 333.
            /// </summary>
            public double Average { get { return Math.Floor(TotalCost.TotalMilliseconds / Count); } }

            public void Add(IActionContext ctx)
            {
                Count += ctx.Count;
                TotalCost += ctx.TotalCost;
            }

            public string Report()
            {
                return "[" + Name + "] (" + Count.ToString() + ") \t"
                    + TotalCost.TotalMilliseconds.ToString() + "\tAVG " + Average.ToString();
            }
        }

        private class ActionProfiler : IActionContext
        {
            public ActionProfiler(string name)
            {
                _name = name;
            }

            int _count = 0;
            Stopwatch _sw = new Stopwatch();
            string _name = string.Empty;

            public string Name { get { return _name; } }
            public int Count { get { return _count; } }
            /// <summary>
            /// While the stopwatch runs, this includes the time of the open run so far.
            /// </summary>
            public TimeSpan TotalCost { get { return _sw.Elapsed; } }
            public double Average { get { return Math.Floor(TotalCost.TotalMilliseconds / Count); } }

            /// <summary>
            /// A Start while already running is ignored and not counted, so only the first of
            /// nested starts opens a run. The stopwatch keeps adding time across runs rather than
            /// resetting.
            /// </summary>
            public void Start()
            {
                if (!_sw.IsRunning)
                {
                    _sw.Start();
                    _count++;
                }
            }

            public void Stop()
            {
                if (_sw.IsRunning)
                {
                    _sw.Stop();
                }
            }

            public string Report()
            {
                return "[" + _name + "] (" + _count.ToString() + ") \t"
                    + TotalCost.TotalMilliseconds.ToString() + "\tAVG " + Average.ToString();
            }
        }


        static List<SessionProfiler> _sessionLog = new List<SessionProfiler>();
        static SessionProfiler _session = new SessionProfiler("default");

        public static void StartSession(string sessionName)
        {
            // The previous session is archived only if it timed something.
            CloseSession();
            _session = new SessionProfiler(sessionName);
        }

        public static void CloseSession()
        {
            if (!_session.IsEmpty)
            {
                _sessionLog.Add(_session);
            }
            // After closing, timing continues in a fresh session with this name until StartSession
            // names another.
            _session = new SessionProfiler("idol");
        }

        public static void Start(string actionName)
        {
            _session.Start(actionName);
        }

        public static void Stop(string actionName)
        {
            _session.Stop(actionName);
        }

        public static string Report()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // Reporting closes the current session, so actions timed afterwards land in a new
                // one.
                CloseSession();
                foreach (SessionProfiler session in _sessionLog)
                {
                    sb.Append(session.Report());
                }
            }
            catch { }
            return sb.ToString();
        }

        public static void ToFile(string fileName)
        {
            try
            {
                FileUtility.ProveFileAccess(fileName);
                // Any failure, in the access check or the write, is swallowed, and no file may be
                // written.
                System.IO.File.WriteAllText(fileName, Report(), FileUtility.FileEncoding);
            }
            catch { }
        }

        public static void Clear()
        {
            CloseSession();
            // Discards all archived sessions, including the one just closed.
            _sessionLog.Clear();
        }
    }
}
