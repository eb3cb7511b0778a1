using System;
using System.Diagnostics;
using MIRIVO.Cross.Logging;

namespace MIRIVO.Cross.Logging.Example
{
    /// <summary>
    /// Logs every message through the library's five calls at the level given first.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            LoggingLevel level;
            if (args.Length < 2 || !Enum.TryParse(args[0], true, out level))
            {
                Console.WriteLine("usage: dotnet run --project example -- <level> <message>...");
                return 1;
            }

            // The channel's events go to System.Diagnostics.Trace; show them on the console.
            Trace.Listeners.Add(new ConsoleTraceListener());
            for (int i = 1; i < args.Length; i++)
            {
                LoggingHelper.Log(args[i], level);
                LoggingHelper.AnalyticsLog(args[i], level);
                BgLoggingHelper.Log(args[i], level);
                BgLoggingHelper.AnalyticsLog(args[i], level);
                SysLoggingHelper.Log(args[i]);
            }
            return 0;
        }
    }
}
