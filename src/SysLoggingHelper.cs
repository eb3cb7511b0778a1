/*
 * Appends timestamped lines through synchronous file calls to a dated text file in a fixed folder,
 * which is created hidden when it is missing, and echoes each line to the console. A failed write
 * is retried up to five times with a short pause. The constructor only sets up the event-tracing
 * channel; Log is static and needs no instance.
 */
using System;
using System.Threading;
using Windows.Foundation.Diagnostics;
using System.IO;

using File = System.IO.File;
using Console = System.Console;

namespace MIRIVO.Cross.Logging
{
    public class SysLoggingHelper
    {
        public SysLoggingHelper()
        {
            try
            {
                loggingChannel = new LoggingChannel("MIRIVO", null, new Guid(_loggingChannelGuid));
            }
            catch
            {
            }
        }

        static LoggingChannel loggingChannel = null;
        const string _loggingChannelGuid = "dd4e6b8d-c6e9-45ed-af75-50de45048681";
        const string _logFileName = "MirivoSysLog.txt";
        /// <summary>
        /// The trailing backslash lets the file path be built by plain concatenation.
        /// </summary>
        const string _logFolderPath = @"C:\system.sav\";
        static ManualResetEvent fileAvaliableSignal = new ManualResetEvent(true);

        public static void Log(string text)
        {
            // Makes five attempts at most. After each failure the error goes to the console and
            // the loop sleeps 10 ms, so a line that fails every time is dropped after about 50 ms
            // of pauses.
            for(int i=0;i<5;i++)
            {
                try
                {
                    // Runs on every attempt, so a folder removed while the process runs is made
                    // again. If creating it fails, the append below throws and the attempt is
                    // retried.
                    CheckIfLogFolderExists();
                    string logText = DateTime.Now.ToString("HH:mm:ss:fff") + ", " + text + "\r\n";
                    Console.WriteLine("SysLoggingHelper.Log: " + logText);
                    fileAvaliableSignal.Reset();
                    DateTime logDateTime = DateTime.Now;
                    // The file name is rebuilt on each call, so unlike the cached files in the
                    // other helpers, lines move to a new file when the date changes.
                    string logDate = string.Format("{0:00}{1:00}{2:00}", logDateTime.Year, logDateTime.Month, logDateTime.Day);
                    File.AppendAllText(_logFolderPath + logDate + _logFileName, logText);
                    fileAvaliableSignal.Set();

                    fileAvaliableSignal.WaitOne();
                }
                catch (System.Exception e)
                {
                    Console.WriteLine(string.Format("Log {0} with exception: {1}",text, e));
                    Thread.Sleep(10);
                    continue;
                }
                break;
            }
        }

        static void CheckIfLogFolderExists()
        {
            try
            {
                if (!Directory.Exists(_logFolderPath))
                {
                    Directory.CreateDirectory(_logFolderPath).Attributes = FileAttributes.Directory | FileAttributes.Hidden;
                }
            }
            catch(Exception e)
            {
                // Folder creation errors go to the console, not through Log, which would call back
                // here before any of its tries is counted.
                Console.WriteLine(string.Format("CheckIfLogFolderExists() Error: {0}", e));
            }
        }
    }
}
