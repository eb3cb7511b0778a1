// Stand-in for the Windows Runtime's Windows.Foundation.Diagnostics, which does not run on these
// machines: instead of an event-tracing provider, a logging channel hands each message, with its
// level and the channel's name, to System.Diagnostics.Trace, so that any trace listener sees it.
using System;
using System.Diagnostics;

namespace Windows.Foundation.Diagnostics
{
    public enum LoggingLevel
    {
        Verbose,
        Information,
        Warning,
        Error,
        Critical,
    }

    public sealed class LoggingChannel
    {
        readonly string name;

        /// <summary>
        /// The options and the provider's Guid have no use here.
        /// </summary>
        public LoggingChannel(string name, object options, Guid id)
        {
            this.name = name;
        }

        public void LogMessage(string eventString, LoggingLevel level)
        {
            Trace.WriteLine(string.Format("{0}, {1}", level, eventString), name);
        }
    }
}
