/*
 * Represents one param child as a required name and an optional value string. Both are read-only
 * and declared through a static property collection, in the same way as the provider element.
 */
using System.Configuration;

namespace TalbeRel.Logging.Provider
{
    /// <summary>
    /// Refer to Microsoft Patterns &amp; Practices Enterprise Library 3.0 - Logging
    /// </summary>
    public class LogProviderParamElement : ConfigurationElement
    {
        private static readonly ConfigurationPropertyCollection _properties;
        private static readonly ConfigurationProperty _propName;
        private static readonly ConfigurationProperty _propValue;

        /// <summary>
        /// Name is required with an empty default, so a param tag lacking a name attribute is
        /// rejected when the configuration is loaded rather than stored under an empty key.
        /// </summary>
        static LogProviderParamElement()
        {
            _propName = new ConfigurationProperty("name",
                typeof(string),
                "",
                ConfigurationPropertyOptions.IsRequired);

            _propValue = new ConfigurationProperty("value",
                typeof(string),
                null,
                ConfigurationPropertyOptions.None);

            _properties = new ConfigurationPropertyCollection();
            _properties.Add(_propName);
            _properties.Add(_propValue);
        }

        [ConfigurationProperty("name", IsRequired = true, DefaultValue = "")]
        public string Name
        {
            get
            {
                return (string)base[_propName];
            }
        }

        /// <summary>
        /// Returning the static collection makes the configuration system read exactly the name and
        /// value attributes declared above.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }

        [ConfigurationProperty("value")]
        public string Value
        {
            get
            {
                return (string)base[_propValue];
            }

        }

    }
}
