/*
 * Holds the param children of a provider entry as a basic map keyed by each element's Name. It
 * creates a LogProviderParamElement for each param tag read from configuration.
 */
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace TalbeRel.Logging.Provider
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Auto generated from Microsoft Library")]
    [ConfigurationCollection(typeof(LogProviderParamElement), AddItemName = "param", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class LogProviderParamCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Looks up by the same Name key that GetElementKey returns.
        /// </summary>
        public LogProviderParamElement this[string name]
        {
            get { return (LogProviderParamElement)base.BaseGet(name); }
        }


        protected override string ElementName
        {
            get { return "param"; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new LogProviderParamElement();
        }

        /// <summary>
        /// Both the string indexer and the map's identity of entries rely on this Name key.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((LogProviderParamElement)element).Name;
        }
    }
}
