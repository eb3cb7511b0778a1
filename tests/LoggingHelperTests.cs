/*
 * Runs the shared app-log and analytics-log checks against this helper, MirivoLog.txt for app
 * messages and AnalyticsLog.txt for analytics messages.
 */
using Xunit;

namespace MIRIVO.Cross.Logging.Tests
{
    public class LoggingHelperTests
    {
        [Fact]
        public void LogAppendsInfoAndAboveToTheDailyFile()
        {
            LogChecks.AppLog(LoggingHelper.Log, "MirivoLog.txt");
        }

        [Fact]
        public void AnalyticsLogAppendsInfoAndAboveToItsDailyFile()
        {
            LogChecks.AnalyticsLog(LoggingHelper.AnalyticsLog, "AnalyticsLog.txt");
        }
    }
}
