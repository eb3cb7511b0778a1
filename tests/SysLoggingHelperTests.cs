/*
 * Checks that the system helper echoes each message, with a millisecond time stamp, to the console
 * and appends the same line to a daily file, and that it returns when its folder path is taken by
 * a file.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace MIRIVO.Cross.Logging.Tests
{
    /// <summary>
    /// On Linux the fixed folder path is a file name with backslashes, relative to the working
    /// directory, so each test runs in a temporary working directory.
    /// </summary>
    public class SysLoggingHelperTests
    {
        /// <summary>
        /// Joined to the file name by plain concatenation, so the trailing backslash is what
        /// separates it from the yyyyMMdd date and MirivoSysLog.txt.
        /// </summary>
        const string LogFolderPath = @"C:\system.sav\";

        [Fact]
        public void LogEchoesAndAppendsToTheDailyFile()
        {
            string text = "sys " + Guid.NewGuid();
            string file = null;
            var console = new StringWriter();
            TextWriter consoleOut = Console.Out;
            InTemporaryWorkingDirectory(() =>
            {
                Console.SetOut(console);
                try
                {
                    SysLoggingHelper.Log(text);
                }
                finally
                {
                    // Restored in finally so that a throwing call does not leave later output
                    // going to the test's writer.
                    Console.SetOut(consoleOut);
                }
                // Read inside the callback, because the relative path resolves only while the
                // temporary directory is current, and that directory is deleted afterwards.
                file = File.ReadAllText(LogFolderPath + DateTime.Now.ToString("yyyyMMdd") + "MirivoSysLog.txt");
            });

            string line = @"\d\d:\d\d:\d\d:\d{3}, " + Regex.Escape(text) + "\r\n";
            Assert.Matches("SysLoggingHelper.Log: " + line, console.ToString());
            // The line must start the file or follow a newline, whatever the file already holds.
            Assert.Matches("(^|\n)" + line, file);
        }

        [Fact]
        public void LogReturnsWhenItsFolderCannotBeCreated()
        {
            InTemporaryWorkingDirectory(() =>
            {
                // An empty file at the folder's own path keeps the folder from being created; the
                // test passes if Log does not throw.
                File.WriteAllText(LogFolderPath, "");
                SysLoggingHelper.Log("folder blocked by a file");
            });
        }

        static void InTemporaryWorkingDirectory(Action action)
        {
            string workingDirectory = Directory.GetCurrentDirectory();
            DirectoryInfo temporary = Directory.CreateTempSubdirectory();
            Directory.SetCurrentDirectory(temporary.FullName);
            try
            {
                action();
            }
            finally
            {
                // Restored before the delete, so the temporary directory is no longer current when
                // it is removed.
                Directory.SetCurrentDirectory(workingDirectory);
                temporary.Delete(true);
            }
        }
    }
}
