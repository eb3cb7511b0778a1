/*
 * Declares five ordered logging levels and an in-process logger. The logger writes each line to
 * the platform's event-tracing channel and appends it to a dated file in the app's local folder,
 * with a separate file for analytics. Both files are created lazily on first use and cached. A
 * failure while creating one is swallowed and leaves its getter returning null, which makes the
 * logging call return without writing. Each asynchronous create or append is made blocking: a
 * shared event is reset, the Completed handler sets it, and the caller waits on it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Windows.Foundation.Diagnostics;
using Windows.Storage;

namespace MIRIVO.Cross.Logging
{
    /// <summary>
    /// Thresholds compare these by declared order, with Verbose lowest and Critical highest. The
    /// text written to the files is the member name.
    /// </summary>
    public enum LoggingLevel
    {
        Verbose,
        Info,
        Warning,
        Error,
        Critical,
    }

    /// <summary>
    /// In-process logger with no cross-process lock; appends are serialized by a lock around the
    /// shared event.
    /// </summary>
    public static class LoggingHelper
    {
        /// <summary>
        /// The channel is created first, so if its constructor throws, _logFolder stays null. Both
        /// getters then catch the resulting error and return null, and every logging call returns
        /// early.
        /// </summary>
        static LoggingHelper()
        {
            try
            {
                loggingChannel = new LoggingChannel("MIRIVO", null, new Guid(_loggingChannelGuid));
                _logFolder = ApplicationData.Current.LocalFolder;
            }
            catch(Exception e)
            {

            }
        }

        /// <summary>
        /// Covers all five members. A value outside them throws KeyNotFoundException, which the
        /// logging methods swallow.
        /// </summary>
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
        const string _logFileName = "MirivoLog.txt";
        const string _analyticsLogFileName = "AnalyticsLog.txt";
        static StorageFile _logFile = null;
        static StorageFile _analyticsLogFile = null;
        /// <summary>
        /// Creation errors are caught here and null is returned. Because _logFile stays null after
        /// a failure, the next call tries to create the file again.
        /// </summary>
        static StorageFile LogFile
        {
            get
            {
                try
                {
                    if (_logFile == null)
                    {
                        fileAvaliableSignal.Reset();
                        DateTime logDateTime = DateTime.Now;
                        // Year, month and day form the prefix, e.g. "20240307MirivoLog.txt".
                        string logDate = string.Format("{0:00}{1:00}{2:00}", logDateTime.Year, logDateTime.Month, logDateTime.Day);
                        // OpenIfExists lets later runs on the same day append to the one file. The
                        // cached handle keeps this name even after the date changes.
                        var createFileOperation = _logFolder.CreateFileAsync(logDate + _logFileName, CreationCollisionOption.OpenIfExists);
                        createFileOperation.Completed += (asyncInfo, asyncStatus) => { fileAvaliableSignal.Set(); };
                        // Blocks until the Completed handler sets the event. GetResults then
                        // returns the file or throws the operation's error into the catch below.
                        fileAvaliableSignal.WaitOne();
                        _logFile = createFileOperation.GetResults();
                    }
                }
                catch(Exception e)
                {
                    
                }
                return _logFile;
            }
        }

        static StorageFile AnalyticsLogFile
        {
            get
            {
                try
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
                }
                catch (Exception e)
                {

                }
                return _analyticsLogFile;
            }
        }

        static StorageFolder _logFolder = null;
        const LoggingLevel _logToDisplayThresholdLevel = LoggingLevel.Verbose;
        const LoggingLevel _logToFileThresholdLevel = LoggingLevel.Info;
        /// <summary>
        /// The Completed handlers set it on success and failure alike. A failed append therefore
        /// still releases the waiter, and its error is not seen.
        /// </summary>
        static ManualResetEvent fileAvaliableSignal = new ManualResetEvent(true);

        /// <summary>
        /// The default Info level sends a call to both the channel and the file. With Verbose a
        /// line reaches only the channel, because the display threshold passes every level while
        /// the file threshold starts at Info.
        /// </summary>
        public static void Log(string text, LoggingLevel level = LoggingLevel.Info)
        {
            try
            {
                if (LogFile == null)
                {
                    return;
                }

                // d is the unpadded day of the month, so a written line looks like 7,14:05:09:042,
                // Info, started.
                string logTime = DateTime.Now.ToString("d,HH:mm:ss:fff");
                if (level >= _logToDisplayThresholdLevel)
                {
                    loggingChannel.LogMessage(text, LoggingLevelDictionary[level]);
                }

                string logText = string.Format("{0}, {1}, {2}\r\n", logTime, level, text);
                if (level >= _logToFileThresholdLevel)
                {
                    // The lock keeps a second thread from resetting the shared event mid-wait, so
                    // appends within this process run one at a time and in order.
                    lock (fileAvaliableSignal)
                    {
                        fileAvaliableSignal.Reset();
                        // LogFile was already resolved at the null check above, so this read
                        // returns the cached handle rather than creating the file again.
                        FileIO.AppendTextAsync(LogFile, logText).Completed
                            += (asyncInfo, asyncStatus) => { fileAvaliableSignal.Set(); };
                        fileAvaliableSignal.WaitOne();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        const LoggingLevel _analyticsLogToDisplayThresholdLevel = LoggingLevel.Verbose;
        const LoggingLevel _analyticsLogToFileThresholdLevel = LoggingLevel.Info;
        /// <summary>
        /// Follows the same flow as Log but uses the analytics file and a shorter HH:mm:ss stamp
        /// with no day or milliseconds, so a line looks like 14:05:09, Info, started.
        /// </summary>
        public static void AnalyticsLog(string text, LoggingLevel level = LoggingLevel.Info)
        {
            try
            {
                if (AnalyticsLogFile == null)
                {
                    return;
                }

                string logTime = DateTime.Now.ToString("HH:mm:ss");
                // Together with the Info file threshold below, this means a Verbose analytics line
                // is dropped entirely.
                if (level > LoggingLevel.Verbose)  // avoid repeatly log to ETW with level of verbose
                {
                    loggingChannel.LogMessage(text, LoggingLevelDictionary[level]);
                }

                string logText = string.Format("{0}, {1}, {2}\r\n", logTime, level, text);
                // Info and above are written to the analytics file.
                if (level >= _analyticsLogToFileThresholdLevel)
                {
                    lock (fileAvaliableSignal)
                    {
                        fileAvaliableSignal.Reset();
                        FileIO.AppendTextAsync(AnalyticsLogFile, logText).Completed
                            += (asyncInfo, asyncStatus) => { fileAvaliableSignal.Set(); };
                        fileAvaliableSignal.WaitOne();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
