/*
 * Forwards log entries to a System.Diagnostics TraceSource, whose listeners and switch are looked
 * up by its name. Init must run first to create the source. Write maps the entry severity to a
 * trace event type, formats a timestamped line, traces it and flushes, and drops any exception.
 */
using System;

using System.Diagnostics;
using System.Collections.Specialized;
using TalbeRel.Logging.Util;
using System.Text;

namespace TalbeRel.Logging.Provider.TraceLogger
{
    public class TraceLogProvider : ILogProvider
    {
        private const string PARAM_SOURCE_NAME = "sourceName";
        private TraceSource traceSource;

        public void Init(NameValueCollection args)
        {
            string sourceName = string.Empty;
            if (args != null)
            {
                // A missing or empty sourceName setting, or null args, falls back to the name
                // TraceLogProvider.
                sourceName = args.Get(PARAM_SOURCE_NAME);
            }
            if (string.IsNullOrEmpty(sourceName))
            {
                sourceName = "TraceLogProvider";
            }
            traceSource = new TraceSource(sourceName);
        }

        public void Write(LogEntry logEntry)
        {
            try
            {
                // Any exception here, including a Write before Init or a null entry, is caught
                // below and the entry is lost.
                traceSource.TraceEvent(
                    ToTraceEventType(logEntry.Severity),
                    0,   // eventId
                    MakeMsgString(logEntry));
                // Flushing after each event pushes the line to every listener at once.
                traceSource.Flush();

            }
            catch (Exception) { }
        }

        private static TraceEventType ToTraceEventType(LogSeverity severity)
        {
            switch (severity)
            {
                case LogSeverity.Critical:
                    return TraceEventType.Critical;
                case LogSeverity.Error:
                    return TraceEventType.Error;
                case LogSeverity.Information:
                    return TraceEventType.Information;
                case LogSeverity.Warning:
                    return TraceEventType.Warning;
                // Verbose and any unmapped severity go out as Verbose, so they appear only when the
                // source switch admits Verbose.
                case LogSeverity.Verbose:
                default:
                    return TraceEventType.Verbose;
            }
        }

        private static string MakeMsgString(LogEntry entry)
        {
            StringBuilder sb = new StringBuilder();
            // The line starts with local time including milliseconds, then a space. The category
            // follows in brackets directly before the message: category Db and message open failed
            // give the timestamp, a space, then [Db]open failed. An exception goes on the next
            // line, formatted by TextExceptionFormatter.
            sb.AppendFormat(
                "{0} ",
                DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff"));
            if (entry != null)
            {
                if (!string.IsNullOrEmpty(entry.Category))
                {
                    sb.AppendFormat("[{0}]", entry.Category);
                }
                sb.Append(entry.Message);
                if (entry.Exception != null)
                {
                    sb.AppendLine();
                    sb.Append(TextExceptionFormatter.FormatException(entry.Exception));
                }
            }
            return sb.ToString();
        }
    }
}
