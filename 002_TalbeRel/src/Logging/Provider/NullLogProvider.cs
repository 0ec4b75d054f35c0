/*
 * Implements the provider interface with empty methods, so every entry written to it is dropped.
 */
using System.Collections.Specialized;

namespace TalbeRel.Logging.Provider
{
    public class NullLogProvider : ILogProvider
    {
        public void Init(NameValueCollection args)
        {
        }

        public void Write(LogEntry logEntry)
        {
        }
    }
}
