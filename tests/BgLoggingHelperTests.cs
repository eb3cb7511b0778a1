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
        public void AnalyticsLogAppendsWarningAndAboveToItsDailyFile()
        {
            LogChecks.AnalyticsLog(BgLoggingHelper.AnalyticsLog, "AnalyticsBgLog.txt");
        }
    }
}
