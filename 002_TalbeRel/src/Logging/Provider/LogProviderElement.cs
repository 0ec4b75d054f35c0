/*
 * Describes one logging provider entry in a configuration file: a required name attribute, an
 * optional type string and a nested collection of param children. These are declared through a
 * static property collection rather than found from attributes. GetParams flattens the children
 * into a name/value collection of the shape ILogProvider.Init accepts.
 */
using System;
using System.Configuration;
using System.Collections.Specialized;

namespace TalbeRel.Logging.Provider
{
    /// <summary>
    /// Refer to Microsoft Patterns &amp; Practices Enterprise Library 3.0 - Logging
    /// </summary>
    public class LogProviderElement : ConfigurationElement
    {
        private static readonly ConfigurationPropertyCollection _properties;
        private static readonly ConfigurationProperty _propName;
        private static readonly ConfigurationProperty _propType;
        private static readonly ConfigurationProperty _propParams;

        /// <summary>
        /// Builds each ConfigurationProperty once per type. The Properties override hands this
        /// collection to the configuration system, so these definitions decide how the element is
        /// parsed.
        /// </summary>
        static LogProviderElement()
        {
            _propName = new ConfigurationProperty("name",
                typeof(string), "",
                ConfigurationPropertyOptions.IsRequired);
            _propType = new ConfigurationProperty("type",
                typeof(string), null,
                ConfigurationPropertyOptions.None);
            // The default is a single empty collection instance created here, so an entry with no
            // params child still yields a non-null Params.
            _propParams = new ConfigurationProperty("params",
                typeof(LogProviderParamCollection),
                new LogProviderParamCollection(),
                ConfigurationPropertyOptions.None);
            _properties = new ConfigurationPropertyCollection();
            _properties.Add(_propName);
            _properties.Add(_propType);
            _properties.Add(_propParams);
        }

        [ConfigurationProperty("name", IsRequired = true, DefaultValue = "")]
        public string Name
        {
            get
            {
                return (string)base[_propName];
            }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }

        [ConfigurationProperty("type")]
        public string Type
        {
            get
            {
                return (string)base[_propType];
            }
        }

        [ConfigurationProperty("params")]
        public LogProviderParamCollection Params
        {
            get { return (LogProviderParamCollection)base[_propParams]; }
        }

        /// <summary>
        /// Copies each param's Name and Value in collection order. With no params the result is an
        /// empty collection, never null.
        /// </summary>
        public NameValueCollection GetParams()
        {
            NameValueCollection ret = new NameValueCollection();
            LogProviderParamCollection param = Params;
            if (param != null)
            {
                foreach (LogProviderParamElement p in param)
                {
                    ret.Add(p.Name, p.Value);
                }
            }
            return ret;
        }


    }
}
