/*
 * Records background-task log lines to the platform's event-tracing channel and appends them to
 * dated text files in the app's local folder: one file for general messages and one for analytics.
 * A named mutex, opened or created in the static constructor, is held for each whole logging call,
 * so every process that opens that name writes one line at a time. A shared reset event turns each
 * asynchronous file operation into a blocking wait. The files are created lazily under the mutex
 * and then cached for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Windows.Foundation.Diagnostics;
using Windows.Storage;

namespace MIRIVO.Cross.Logging
{
    public static class BgLoggingHelper
    {
        /// <summary>
        /// Field initializers run before this body, so the assignments made here are the ones that
        /// stay. If a step throws, the fields after it stay null. Log and AnalyticsLog then swallow
        /// the resulting errors, so no line is written.
        /// </summary>
        static BgLoggingHelper()
        {
            try
            {
                _logFolder = ApplicationData.Current.LocalFolder;
                // Opening first lets this process share a mutex that another process has already
                // made. A new one is created unowned, so no caller holds it until a logging call
                // waits on it.
                if (!Mutex.TryOpenExisting(_logMutexName, out fileMutex))
                {
                    fileMutex = new Mutex(false, _logMutexName);
                }
                loggingChannel = new LoggingChannel("MIRIVO", null, new Guid(_loggingChannelGuid));
            }
            catch (Exception e)
            {

            }
        }

        static Dictionary<LoggingLevel, Windows.Foundation.Diagnostics.LoggingLevel> LoggingLevelDictionary
            = new Dictionary<LoggingLevel, Windows.Foundation.Diagnostics.LoggingLevel>
            {
                {LoggingLevel.Verbose, Windows.Foundation.Diagnostics.LoggingLevel.Verbose},
                {LoggingLevel.Info, Windows.Foundation.Diagnostics.LoggingLevel.Information },
                {LoggingLevel.Warning, Windows.Foundation.Diagnostics.LoggingLevel.Warning },
                {LoggingLevel.Error, Windows.Foundation.Diagnostics.LoggingLevel.Error },
                {LoggingLevel.Critical, Windows.Foundation.Diagnostics.LoggingLevel.Critical },
            };

        static LoggingChannel loggingChannel = null;
        const string _loggingChannelGuid = "33599dd5-f6b9-4df3-bc71-d07869d950fe";
        const string _logFileName = "MirivoBgLog.txt";
        const string _analyticsLogFileName = "AnalyticsBgLog.txt";
        static StorageFile _logFile = null;
        static StorageFile _analyticsLogFile = null;
        /// <summary>
        /// Blocks until CreateFileAsync ends, and GetResults then returns the file or throws; there
        /// is no catch here, so the error reaches the caller's. The handle is cached, so the date
        /// in its name is fixed at first use for the rest of the process. The getter is only read
        /// while the mutex is held, which keeps two threads from resetting the shared event against
        /// each other.
        /// </summary>
        static StorageFile LogFile
        {
            get
            {
                if (_logFile == null)
                {
                    fileAvaliableSignal.Reset();
                    DateTime logDateTime = DateTime.Now;
                    // Each part is padded to at least two digits, so month 3 gives 03 and day 7
                    // gives 07, while the year keeps all four.
                    string logDate = string.Format("{0:00}{1:00}{2:00}", logDateTime.Year, logDateTime.Month, logDateTime.Day);
                    var createFileOperation = _logFolder.CreateFileAsync(logDate + _logFileName, CreationCollisionOption.OpenIfExists);
                    createFileOperation.Completed += (asyncInfo, asyncStatus) => { fileAvaliableSignal.Set(); };
                    fileAvaliableSignal.WaitOne();
                    _logFile = createFileOperation.GetResults();
                }
                return _logFile;
            }
        }

        static StorageFile AnalyticsLogFile
        {
            get
            {
                if (_analyticsLogFile == null)
                {
                    fileAvaliableSignal.Reset();
                    DateTime logDateTime = DateTime.Now;
                    string logDate = string.Format("{0:00}{1:00}{2:00}", logDateTime.Year, logDateTime.Month, logDateTime.Day);
                    var createFileOperation = _logFolder.CreateFileAsync(logDate + _analyticsLogFileName, CreationCollisionOption.OpenIfExists);
                    createFileOperation.Completed += (asyncInfo, asyncStatus) => { fileAvaliableSignal.Set(); };
                    fileAvaliableSignal.WaitOne();
                    _analyticsLogFile = createFileOperation.GetResults();
                }
                return _analyticsLogFile;
            }
        }

        static StorageFolder _logFolder = null;
        const LoggingLevel _logToDisplayThresholdLevel = LoggingLevel.Verbose;
        const LoggingLevel _logToFileThresholdLevel = LoggingLevel.Info;
        /// <summary>
        /// The Completed handlers set it whether the operation succeeded or not. A failed append
        /// therefore still frees the waiter, and its error is never seen.
        /// </summary>
        static ManualResetEvent fileAvaliableSignal = new ManualResetEvent(true);
        const string _logMutexName = "MirivoBgLogMutex";
        static Mutex fileMutex;

        /// <summary>
        /// At the default Verbose level a line reaches the channel only, because the display
        /// threshold passes every level while file writes start at Info. Log("x",
        /// LoggingLevel.Warning) goes to both.
        /// </summary>
        public static void Log(string text, LoggingLevel level = LoggingLevel.Verbose)
        {
            bool mutexTaken = false;
            try
            {
                // The finally releases the mutex on every way out, the early return and any
                // exception included.
                mutexTaken = fileMutex.WaitOne();
                if (LogFile == null)
                {
                    return;
                }

                // The d is the unpadded day of the month, so a written line reads like
                // 7,14:05:09:042, Warning, disk low, and the comma splits the day off as its own
                // field.
                string logTime = DateTime.Now.ToString("d,HH:mm:ss:fff");
                if (level >= _logToDisplayThresholdLevel)
                {
                    loggingChannel.LogMessage(text, LoggingLevelDictionary[level]);
                }

                string logText = string.Format("{0}, {1}, {2}\r\n", logTime, level, text);
                if (level >= _logToFileThresholdLevel)
                {
                    fileAvaliableSignal.Reset();
                    // Waiting for the append keeps the mutex held through the write, so another
                    // process cannot interleave its line with this one.
                    FileIO.AppendTextAsync(LogFile, logText).Completed
                        += (asyncInfo, asyncStatus) => { fileAvaliableSignal.Set(); };
                    fileAvaliableSignal.WaitOne();
                }
            }
            catch (System.Exception e)
            {

            }
            finally
            {
                if (mutexTaken)
                {
                    fileMutex.ReleaseMutex();
                }
            }
        }

        const LoggingLevel _analyticsLogToDisplayThresholdLevel = LoggingLevel.Verbose;
        const LoggingLevel _analyticsLogToFileThresholdLevel = LoggingLevel.Info;
        /// <summary>
        /// Shares the mutex with Log, so analytics lines and general lines are also serialized
        /// against each other. The default Info level reaches both the channel and the file.
        /// </summary>
        public static void AnalyticsLog(string text, LoggingLevel level = LoggingLevel.Info)
        {
            bool mutexTaken = false;
            try
            {
                mutexTaken = fileMutex.WaitOne();
                if (AnalyticsLogFile == null)
                {
                    return;
                }

                string logTime = DateTime.Now.ToString("HH:mm:ss");
                // Together with the Info file threshold below, this means a Verbose analytics line
                // goes nowhere.
                if (level > LoggingLevel.Verbose)  // avoid repeatly log to ETW with level of verbose
                {
                    loggingChannel.LogMessage(text, LoggingLevelDictionary[level]);
                }

                string logText = string.Format("{0}, {1}, {2}\r\n", logTime, level, text);
                // Info and above reach the analytics file, as in Log.
                if (level >= _analyticsLogToFileThresholdLevel)
                {
                    fileAvaliableSignal.Reset();
                    FileIO.AppendTextAsync(AnalyticsLogFile, logText).Completed
                        += (asyncInfo, asyncStatus) => { fileAvaliableSignal.Set(); };
                    fileAvaliableSignal.WaitOne();
                }
            }
            catch (System.Exception e)
            {

            }
            finally
            {
                if (mutexTaken)
                {
                    fileMutex.ReleaseMutex();
                }
            }
        }
    }
}
