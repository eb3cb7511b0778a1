using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace MIRIVO.Cross.Logging.Tests
{
    /// <summary>
    /// The rules that the app logs and the analytics logs of both helpers share.
    /// </summary>
    static class LogChecks
    {
        /// <summary>
        /// Every level goes to the channel; Info and above are appended as "d,HH:mm:ss:fff, Level, text".
        /// </summary>
        public static void AppLog(Action<string, LoggingLevel> log, string logFileName)
        {
            string info = "info " + Guid.NewGuid();
            string verbose = "verbose " + Guid.NewGuid();
            string channel = Channel(() =>
            {
                log(info, LoggingLevel.Info);
                log(verbose, LoggingLevel.Verbose);
            });

            Assert.Contains("MIRIVO: Verbose, " + verbose, channel);
            string file = DailyFile(logFileName);
            Assert.Matches(Line(@"\d{1,2},\d\d:\d\d:\d\d:\d{3}", LoggingLevel.Info, info), file);
            Assert.DoesNotContain(verbose, file);
        }

        /// <summary>
        /// Info and above go to the channel and are appended as "HH:mm:ss, Level, text".
        /// </summary>
        public static void AnalyticsLog(Action<string, LoggingLevel> log, string logFileName)
        {
            string info = "info " + Guid.NewGuid();
            string verbose = "verbose " + Guid.NewGuid();
            string channel = Channel(() =>
            {
                log(info, LoggingLevel.Info);
                log(verbose, LoggingLevel.Verbose);
            });

            Assert.Contains("MIRIVO: Information, " + info, channel);
            Assert.DoesNotContain(verbose, channel);
            string file = DailyFile(logFileName);
            Assert.Matches(Line(@"\d\d:\d\d:\d\d", LoggingLevel.Info, info), file);
            Assert.DoesNotContain(verbose, file);
        }

        /// <summary>
        /// Today's file of that name in the stand-in's local folder.
        /// </summary>
        public static string DailyFile(string logFileName)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "LocalState", DateTime.Now.ToString("yyyyMMdd") + logFileName));
        }

        static string Line(string timePattern, LoggingLevel level, string text)
        {
            return string.Format("(^|\n){0}, {1}, {2}\r\n", timePattern, level, Regex.Escape(text));
        }

        /// <summary>
        /// What the channel traced while the calls ran.
        /// </summary>
        static string Channel(Action calls)
        {
            using (var recorder = new Recorder())
            {
                Trace.Listeners.Add(recorder);
                try
                {
                    calls();
                }
                finally
                {
                    Trace.Listeners.Remove(recorder);
                }
                return recorder.Text.ToString();
            }
        }

        sealed class Recorder : TraceListener
        {
            public readonly StringBuilder Text = new StringBuilder();

            public override void Write(string message)
            {
                Text.Append(message);
            }

            public override void WriteLine(string message)
            {
                Text.AppendLine(message);
            }
        }
    }
}
