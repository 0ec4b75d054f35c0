/*
 * Sends trace output to a log file whose path may contain environment variables. Opening creates
 * the directory, keeps the previous file as a single backup, and falls back to a GUID-suffixed
 * name when the file is locked. The path-taking constructors open the file themselves, while the
 * stream and writer constructors pass straight to TextWriterTraceListener. Any failure while
 * opening leaves the listener without a writer of its own instead of throwing.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;

namespace TalbeRel.Logging.Provider.TraceLogger
{
    // Refer to CodeProject -
    // Writing to a File with Log4Net (Part II) - Customizing the Appenders

    public class LogFileTraceListener : TextWriterTraceListener
    {
        /// <summary>
        /// Buffer size in bytes passed to each StreamWriter.
        /// </summary>
        private const int FileStreamBufferSize = 4096;

        public LogFileTraceListener(Stream stream)
            : base(stream)
        { }

        public LogFileTraceListener(Stream stream, string name)
            : base(stream, name)
        { }

        public LogFileTraceListener(TextWriter writer)
            : base(writer)
        { }

        public LogFileTraceListener(TextWriter writer, string name)
            : base(writer, name)
        { }

        public LogFileTraceListener(string fileName)
        {
            SetLogFileWriter(fileName);
        }

        public LogFileTraceListener(string fileName,
            string name)
        {
            Name = name;
            SetLogFileWriter(fileName);
        }

        // Exception raised from here will cause program termination,
        // so we have to catch exception here.
        protected virtual void SetLogFileWriter(string fileName)
        {
            // SetLogFileWriter is virtual and called from the constructors, so an override runs
            // before the body of any derived constructor.
            try
            {
                // For example, %TEMP%\app.log has the variable replaced by its value before any
                // path handling.
                string logFileName = Environment.ExpandEnvironmentVariables(fileName);
                Writer = OpenWriter(logFileName);
            }
            catch (Exception) { }
        }

        private TextWriter OpenWriter(string fileName)
        {
            TextWriter ret = null;
            // Uses UTF-8 without a byte order mark. Replacement fallbacks make characters that
            // cannot be encoded get replaced rather than raise an exception during writes.
            Encoding fileEncoding = GetEncodingWithFallback(new UTF8Encoding(false));
            string logFileName = Path.GetFullPath(fileName);
            string dir = Path.GetDirectoryName(logFileName);
            string file = Path.GetFileName(logFileName);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // An existing log is renamed to its name plus _bk, replacing any older backup, so only
            // one previous run is kept. Failures here are ignored, and the file is then
            // overwritten.
            try
            {
                // Backup last log file
                if (File.Exists(logFileName))
                {
                    string backupName = logFileName + "_bk";
                    if (File.Exists(backupName))
                    {
                        File.Delete(backupName);
                    }
                    File.Move(logFileName, backupName);
                }
            }
            catch
            {
                // backup file move failed, just ignore
            }


            // Makes at most two attempts. An IOException appends a new GUID string to the file
            // name and tries again, while success or any other exception ends the loop. If both
            // attempts hit IOException the method returns null. Example: app.log fails, then
            // app.log followed by 36 GUID characters is tried in the same directory.
            for (int retryCount = 0; retryCount < 2; retryCount++)
            {
                try
                {
                    ret = new System.IO.StreamWriter(
                        logFileName,
                        false, fileEncoding,
                        FileStreamBufferSize);
                }
                catch (System.IO.IOException)
                {
                    // Maybe the chosen file is being used by another process,
                    // append a random guid
                    file += System.Guid.NewGuid().ToString();
                    logFileName = System.IO.Path.Combine(dir, file);
                    // Retry!
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    // may occur if the log file is set as read-only 
                    ;
                }
                catch (Exception)
                {
                    ;
                }
                break;
            }
            return ret;
        }

        private static Encoding GetEncodingWithFallback(Encoding encoding)
        {
            // Get a copy of the encoding
            var fallbackEncoding = (Encoding)encoding.Clone();
            // The clone is what gets changed, leaving the caller's encoding untouched.
            fallbackEncoding.EncoderFallback =
                EncoderFallback.ReplacementFallback;
            fallbackEncoding.DecoderFallback =
                DecoderFallback.ReplacementFallback;
            return fallbackEncoding;
        }

    }
}
