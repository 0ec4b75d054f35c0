/*
 * Process-wide singleton that reads the logging configuration and forwards log entries to a single
 * default provider. On first use of Instance, the constructor loads the legalLogProviderSettings
 * section and the LegalLogProviderName app setting, then looks for the provider element with that
 * name. If it finds one, it creates a TraceLogProvider and initializes it with that element's
 * parameters. Write passes each entry to that provider or drops it when none was set up. A missing
 * section, setting or element, or a failing Init, leaves DefaultProvider null.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using TalbeRel.Logging.Provider.TraceLogger;

namespace TalbeRel.Logging.Provider {
    /// <summary>
    /// O
    /// </summary>
    public class LogProviderManager : ILogProvider {

        /// <summary>
        /// ÝèûµÌ,æ¾úÉÌ¼pß½éStatic¥ÉÈÁÄ¢é
        /// Instance·éSingleton^
        /// </summary>
        private const string CONFG_SECTION_NAME = "legalLogProviderSettings";

        /// <summary>
        /// LogProviderµÈ¢ÉãÉè¹½êC¹Ì¼p¼
        /// </summary>
        private const string DEFAULT_LOGPROVIDER_NAME_DEFKEY = "LegalLogProviderName";


        static private volatile LogProviderManager _instance;
        static private readonly object sync = new object();


        /// <summary>
        /// pú¼pðè¿ÜÁÄ¢ÈÉ½ßASingleton^³¹é½ßCInstance©çB
        /// </summary>
        public static LogProviderManager Instance {
            get {
                if (_instance == null) {
                    lock (sync) {
                        // Checked again inside the lock so that only one manager is ever
                        // constructed.
                        if (_instance == null) {
                            _instance = new LogProviderManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// RXgN^
        /// InstancepÅASingletonÉµÜ·
        /// </summary>
        private LogProviderManager() {
            try {
                // A missing section gives null. A section that fails to load or is of another type
                // is caught and also gives null, which later makes ActivateLogProvider return
                // null.
                this.providerSettings = (LogProviderSettings)ConfigurationManager.GetSection(CONFG_SECTION_NAME);
            } catch (Exception) {
                this.providerSettings = null;
            }

            // Runs during construction, so the default provider is fixed when Instance is first
            // read; SetDefaultLogProvider can replace it afterwards.
            SetDefaultLogProvider(GetDefaultLogProviderName());
        }



        private string GetDefaultLogProviderName() {
            try {
                return ConfigurationManager.AppSettings.Get(DEFAULT_LOGPROVIDER_NAME_DEFKEY);
            } catch {
                return null;
            }
        }

        private ILogProvider defaultProvider;

        private LogProviderSettings providerSettings;
        /// <summary>
        /// LogººÌo
        /// </summary>
        public ILogProvider DefaultProvider {
            get {
                return this.defaultProvider;
            }
            set {
                this.defaultProvider = value;
            }
        }


        /// <summary>
        /// ÇÝ·Ý¥éÛ
        /// </summary>
        public void SetDefaultLogProvider(string providerName) {
            // An empty or missing name keeps the current DefaultProvider, while a name that
            // matches no element sets it to null.
            if (string.IsNullOrEmpty(providerName)) {
               return;
            }
            this.DefaultProvider = this.ActivateLogProvider(providerName);
        }

        /// <summary>
        /// configÌÝèÊÉÄÆÖììÁ¢Ä¢Ù{
        /// 
        /// ÝèûµÌ¼æO·éÌ§Íå³Ä¢¢Æv¤
        /// s.NETÌ¥Ì©¯IÉµÜ¤ª¦µ÷¤B
        /// Ä¶÷¤A[-@ºAILogProvider ÉµÜ·B
        /// </summary>
        private ILogProvider ActivateLogProvider(string providerName) {

            if (this.providerSettings == null) {
                return null;
            }
            LogProviderElement target = null;
            foreach (LogProviderElement elem in this.providerSettings.LogProviders) {
                // Names are compared ordinally, ignoring case, and the first matching element
                // wins.
                if (elem != null
                    && elem.Name.Equals(providerName, StringComparison.OrdinalIgnoreCase)) {
                    target = elem;
                    break;
                }
            }
            if (target == null) {
                return null;
            }

            // êUTraceéÅ³ñ
            ILogProvider provider = null;
            // Every matched element yields a TraceLogProvider, and the element supplies only the
            // parameters for Init. If construction or Init throws, null is returned.
            try {
                provider = new TraceLogProvider();
                provider.Init(target.GetParams());
            } catch (Exception) {
                provider = null;
            }
            return provider;
        }


        #region MILogProvider ÌÀ
        /// <summary>
        /// The body is empty, so the failures that Logger, LogInstance and Write report here are
        /// discarded.
        /// </summary>
        public void HandleLogWriteFailure(Exception ex) {
        }

        /// <summary>
        /// Empty, because the manager reads its settings from configuration in its constructor.
        /// </summary>
        public void Init(NameValueCollection args) {
        }



        public void Write(LogEntry logEntry) {

            try {
                // When there is no default provider, entries are dropped.
                if (this.defaultProvider != null) {
                    this.defaultProvider.Write(logEntry);
                }
            } catch (Exception ex) {
                HandleLogWriteFailure(ex);
            }
        }
        #endregion
    }
}
