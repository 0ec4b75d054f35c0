/*
 * Configuration section types for the logging setup. LogProviderSettings holds a single
 * logProviders collection. LogProviderCollection maps each logProvider child element to a
 * LogProviderElement keyed by its Name. LogProviderManager loads the section by name and searches
 * this collection for the provider to activate.
 */
using System.Configuration;

namespace TalbeRel.Logging.Provider {
    /// <summary>
    /// legalLogProviderSettings Zñ .config 
    /// </summary>
    public class LogProviderSettings : ConfigurationSection {

        /// <summary>
        /// å³pP[Vª xµßm@oðp~.
        /// </summary>
        private static readonly ConfigurationPropertyCollection _properties;

        /// <summary>
        /// _l{Ì{^o^
        /// handlers CN^çÎÛú'fÐæª
        /// </summary>
        private static readonly ConfigurationProperty _propLogProviders;

        /// <summary>
        /// _Ì¼äÛÉ{^ouÞ
        /// </summary>
        static LogProviderSettings() {
            // Registered once in the static constructor, with an empty LogProviderCollection as
            // the property's default value.
            _propLogProviders = new ConfigurationProperty("logProviders", typeof(LogProviderCollection), new LogProviderCollection(), ConfigurationPropertyOptions.None);

            _properties = new ConfigurationPropertyCollection();
            _properties.Add(_propLogProviders);
        }

        [ConfigurationPropertyAttribute("logProviders")]
        public LogProviderCollection LogProviders {
            get {
                // Read through the registered property object, so the XML name "logProviders"
                // comes from that property.
                return ((LogProviderCollection)(base[LogProviderSettings._propLogProviders]));
            }
        }
    }


	/// <summary> ÛXÏê©ðµ¯ à °CçÌvfªêÂÌ_¶ªåK­ÈQÆ·é± £©ÂlIÈNX</summary>
    [ConfigurationCollection(typeof(LogProviderElement), AddItemName = "logProvider", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class LogProviderCollection : ConfigurationElementCollection {

        /// <summary> 
        /// í °Ì·óÌf[^öð²ßÄ³IÈüðó¯ ¢B
        /// </summary> 
        /// <returns> 
        /// f[^öÌ£ðÊCÄ³B æªÍsupported handler types configuration elementIMT^ ½IuWFNgÅ·B 
        /// </returns> 
        protected override ConfigurationElement CreateNewElement() {

            // Called by the configuration system for each logProvider element it reads.
            return new LogProviderElement();
        }

        public LogProviderElement this[string name] {
            get {
                // Looks up an element by the key from GetElementKey, which is its Name. BaseGet
                // returns null for a name that is not present.
                return (LogProviderElement)this.BaseGet(name);
            }
        }


        /// <summary>
        /// Element»ÎÌ±CWF`f[^óÌv fB[Ölðæ¾A»ê ê ¯Ê·éF[¾Ì¼pðÔ· 
        /// ÔCÝÍXg¦x®¥ù¬·é½ß.config ßÆl 'name'[Æ½éB 
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element) {
            // Each element's Name is its key in the map, and this[string] looks elements up by
            // that key.
            return ((LogProviderElement)element).Name;
        }



        protected override string ElementName {
            get {
                // Must match AddItemName on the attribute above, because a BasicMap collection
                // reads its child elements by this name.
                return "logProvider";
            }
        }

        public override ConfigurationElementCollectionType CollectionType {
            get {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }
    }
}
