/*
 * Mutable record of one log write, holding a category, a severity, a message object and an
 * optional exception. Logger and LogInstance build these records and pass them to
 * ILogProvider.Write. The two exception constructors without a severity argument set it to Error,
 * and the shortest one also uses an empty message. The first constructor sets no exception.
 */
using System;

namespace TalbeRel.Logging.Provider {
    /// <summary>
    /// yÓNXÅ`µÄ¢éÚ×z
    /// </summary>
    public class LogEntry {

        private Exception exception;
        /// <summary>
        /// Every constructor assigns all four fields, so these initial values are always replaced.
        /// A null category or message passed in is stored as null.
        /// </summary>
        private LogSeverity severity = LogSeverity.Information;
        private string category = string.Empty;
        private object message = string.Empty;


        /// <summary>
        /// yPOCVxÄæz
        /// </summary>
        public LogEntry(string category, LogSeverity severity, object message) {
            this.severity = severity;
            this.category = category;
            this.message = message;
            // Entries built by this constructor always carry a null exception, which providers can
            // use to tell plain messages from errors.
            this.exception = null;
        }

        /// <summary>
        /// yPOCå¯xÄæz
        /// </summary>
        public LogEntry(string category, Exception ex, object message, LogSeverity severity) {
            this.severity = severity;
            this.category = category;
            this.message = message;
            this.exception = ex;
        }

        /// <summary>
        /// yPOCÍx¾z
        /// </summary>
        public LogEntry(string category, Exception ex, object message)
            : this(category, ex, message, LogSeverity.Error) { 
        }
        /// <summary>
        /// yPOCÍGEé[ÝNÍb¼p[^¾z
        /// </summary>
        public LogEntry(string category, Exception ex)
            : this(category, ex, string.Empty, LogSeverity.Error) {
        }


        /// <summary>
        /// ÝxñÅA»ÌôÝ·­ìÙOÌ_qLo
        /// </summary>
        public LogSeverity Severity {
            get {
                return this.severity;
            }
            set {
                this.severity = value;
            }
        }

        /// <summary>
        /// CxgÆÌaLo
        /// </summary>
        public string Category {
            get {
                return this.category;
            }
            set {
                this.category = value;
            }
        }
        /// <summary>
        /// oÍæ¾éb¼æ«Ì¼^Æû¨o
        /// </summary>
        public object Message {
            get {
                // Returned exactly as the caller passed it; no conversion to text happens in this
                // class.
                return this.message;
            }
            set {
                this.message = value;
            }
        }
        /// <summary>
        /// PÊ»Ì±GvVÎÛÌO
        /// </summary>
        public Exception Exception {
            get {
                // Null for entries from the first constructor unless the property is set later.
                return this.exception;
            }
            set {
                this.exception = value;
            }
        }
    }
}
