/*
 * Runs the shared app-log and analytics-log checks against the background helper, each with its
 * own daily file name, and checks that a call with an out-of-range level does not keep a later
 * call on another thread from returning.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace MIRIVO.Cross.Logging.Tests
{
    public class BgLoggingHelperTests
    {
        [Fact]
        public void LogAppendsInfoAndAboveToTheDailyFile()
        {
            LogChecks.AppLog(BgLoggingHelper.Log, "MirivoBgLog.txt");
        }

        [Fact]
        public void AnalyticsLogAppendsInfoAndAboveToItsDailyFile()
        {
            LogChecks.AnalyticsLog(BgLoggingHelper.AnalyticsLog, "AnalyticsBgLog.txt");
        }

        [Fact]
        public void CallFromAnotherThreadReturnsAfterACallWithALevelOutsideTheEnum()
        {
            string text = "after " + Guid.NewGuid();
            BgLoggingHelper.Log("level outside the enum", (LoggingLevel)7);

            // The ten-second wait makes a call that never returns fail the test instead of hanging
            // it; the per-run text must then be in today's file.
            Assert.True(Task.Run(() => BgLoggingHelper.Log(text, LoggingLevel.Info)).Wait(TimeSpan.FromSeconds(10)));
            Assert.Contains(text, LogChecks.DailyFile("MirivoBgLog.txt"));
        }
    }
}
