/*
 * Static entry point for logging. Each Write overload builds a LogEntry and hands it to the
 * provider, and GetLog returns an ILog bound to a category and to the current provider. The
 * provider is LogProviderManager.Instance, fetched once under a lock and cached in a volatile
 * field. Any exception from a write goes to the manager's failure handler, and any exception from
 * that handler is swallowed, so the Write calls do not throw.
 */
using System;
using TalbeRel.Logging.Provider;

namespace TalbeRel.Logging {
    public static class Logger {

        static private object sync = new object();
        /// <summary>
        /// Marked volatile so that the unlocked null check in Provider sees an instance stored by
        /// another thread.
        /// </summary>
        static private volatile ILogProvider _provider;

        // @l¨ìðÌñµÄü­è¿Ü·
        public static void Write(string category, LogSeverity severity, object message) {

            try {
                Provider.Write(new LogEntry(category, severity, message));
            } catch (Exception ex) {
                HandleLogWriteFailure(ex);
            }
        }

        // @l¨ìðÌñµÄü­è¿Ü·B¼äL[v
        public static void Write(string category, Exception ex, object message, LogSeverity severity) {

            try {
                Provider.Write(new LogEntry(category, ex, message, severity));
            } catch (Exception e) {
                HandleLogWriteFailure(e);
            }
        }

        // @l¨ìðÌñµÄü­è¿Ü·B¼äL[v
        public static void Write(string category, Exception ex, object message) {

            try {
                Provider.Write(new LogEntry(category, ex, message));
            } catch (Exception e) {
                HandleLogWriteFailure(e);
            }
        }

        // @l¨ìðÌñµÄü­è¿Ü·B¼äL[v
        public static void Write(string category, Exception ex) {

            try {
                Provider.Write(new LogEntry(category, ex));
            } catch (Exception e) {
                HandleLogWriteFailure(e);
            }
        }

        public static ILog GetLog(string category) {
            // The returned logger keeps the provider as it is at this moment, including a
            // NullLogProvider from a failed lookup.
            return new LogInstance(Provider, category);
        }

        public static ILog GetLog(Type typ) {
            return GetLog(MakeCategoryFromType(typ));
        }

        private static string MakeCategoryFromType(Type typ) {
            try {
                if (typ != null) {
                    // A null type gives the category "Unknown"; otherwise the short type name,
                    // without its namespace, is used.
                    return typ.Name;
                }
            } catch {
                //nop 
            }
            return "Unknown";
        }

        private static ILogProvider Provider {
            get {
                if (_provider == null) {
                    lock (sync) {
                        // Checked again inside the lock so that only one thread stores the
                        // instance.
                        if (_provider == null) {
                            // If the manager cannot be created, a NullLogProvider is returned for
                            // this call only and nothing is cached, so the next call tries again.
                            try {
                                _provider = LogProviderManager.Instance;
                            } catch {
                                // ì«Ý¦È¢ÅSLogÎÛÉµÈ¢
                                return new NullLogProvider();
                            }
                        }
                    }
                }
                return _provider;
            }
        }


        /// <summary>
        /// OÈÇÝ·­¥Æã¬
        /// OCÆÅ±ÌÈÇÝ·­¥Ù©Ê
        /// </summary>
        private static void HandleLogWriteFailure(Exception ex) {
            try {
                // Failures go straight to the manager rather than through Provider. An exception
                // thrown here is dropped so it cannot escape from a Write call.
                LogProviderManager.Instance.HandleLogWriteFailure(ex);
            } catch {
                //nop
            }
        }

    }


}
