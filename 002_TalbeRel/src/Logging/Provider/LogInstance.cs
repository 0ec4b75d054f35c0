/*
 * ILog implementation that fixes a category and a provider at construction and adds that category
 * to every entry it writes. A null provider is replaced with NullLogProvider, so Write never calls
 * through null. Each Write builds a LogEntry and sends it to the provider. Any exception goes to
 * LogProviderManager's failure handler, and exceptions from that handler are swallowed.
 */
using System;

namespace TalbeRel.Logging.Provider {
    /// <summary>
    /// ê®ªÌO¶ó©èo±·³Î¼pðñéB
    /// </summary>
    public class LogInstance : ILog {
        /// <summary>
        /// ÊÌLogÜÅµÄA139p·éÍLogProviderª¦È¢¶Æ©æ¾·éRXg·â¸ª¦éB
        /// LogÌÏýüð©·x·¬êé½ßA¡Æ·é±ÆÌÛ¾¯Î±ÌwÉêæ¾B
        /// </summary>
        private string category;
        private ILogProvider provider;

        /// <summary>
        /// Rpg^
        /// </summary>
        public LogInstance(ILogProvider provider, string category) {
            this.provider = provider;
            // Replacing null here lets callers pass a provider that failed to load without each
            // Write checking for it.
            if (this.provider == null) {
                this.provider = new NullLogProvider();
            }
            // The category is stored as given, null included.
            this.category = category;
        }

        public ILogProvider Provider {
            get {
                return this.provider;
            }
        }


        /// <summary>
        /// OÈÇÝ·­¥Æã¬
        /// OCÆÅ±ÌÈÇÝ·­¥Ù©Ê
        /// </summary>
        private static void HandleLogWriteFailure(Exception ex) {
            try {
                // Failures are reported through the manager singleton rather than this instance's
                // provider, so they reach the same handler even when the provider is a
                // NullLogProvider.
                LogProviderManager.Instance.HandleLogWriteFailure(ex);
            } catch {
                //nop
            }
        }



        #region ILog ÌÀ

        /// <summary>
        /// @l¨ìðÌñµÄü­è¿Ü·B
        /// </summary>
        public void Write(LogSeverity severity, object message) {
            try {
                this.Provider.Write(new LogEntry(this.category, severity, message));
            } catch (Exception ex) {
                HandleLogWriteFailure(ex);
            }
        }



        /// <summary>
        /// @l¨ìðÌñµÄü­è¿Ü·B
        /// </summary>
        public void Write(Exception ex, object message, LogSeverity severity) {
            try {
                this.Provider.Write(new LogEntry(this.category, ex, message, severity));
            } catch (Exception e) {
                HandleLogWriteFailure(e);
            }
        }

        // @l¨ìðÌñµÄü­è¿Ü·B
        public void Write(Exception ex, object message) {

            try {
                // This entry gets severity Error from LogEntry's three-argument constructor.
                this.Provider.Write(new LogEntry(this.category, ex, message));
            } catch (Exception e) {
                HandleLogWriteFailure(e);
            }
        }

        // @l¨ìðÌñµÄü­è¿Ü·B
        public void Write(Exception ex) {

            try {
                // This entry gets severity Error and an empty message.
                this.Provider.Write(new LogEntry(this.category, ex));
            } catch (Exception e) {
                HandleLogWriteFailure(e);
            }
        }
        #endregion
    }
}
