using System;
using System.Globalization;
using System.IO;
using System.Text;
using track.domain.Constants;

namespace track.infrastructure.logging
{
    /// <summary>
    /// The log behind <see cref="AppLog.Log"/>: writes each line at or above <see cref="MinimumLevel"/>
    /// to stderr and appends it to a daily file (<c>logs/time.track-yyyyMMdd.log</c> under the
    /// application's directory unless another folder is given). Never throws.
    /// </summary>
    public class AppFileLog : IStaticLog
    {
        private static readonly Encoding FileEncoding = new UTF8Encoding(false);
        private readonly object _sync = new object();
        private bool _fileFailed;

        public AppFileLog(string logDirectory = null, AppLogLevel minimumLevel = AppLogLevel.Info, bool writeToStderr = true)
        {
            LogDirectory = string.IsNullOrWhiteSpace(logDirectory) ? DefaultDirectory() : logDirectory;
            MinimumLevel = minimumLevel;
            WriteToStderr = writeToStderr;
        }

        /// <summary>Folder of the log files; null or empty writes no file.</summary>
        public string LogDirectory { get; }

        public AppLogLevel MinimumLevel { get; set; }

        /// <summary>Whether each line is also written to stderr.</summary>
        public bool WriteToStderr { get; set; }

        /// <summary>The file today's lines go to.</summary>
        public string CurrentFilePath => FilePathFor(DateTime.Now);

        /// <summary>The <c>logs</c> folder under the application's directory.</summary>
        public static string DefaultDirectory()
        {
            return Path.Combine(AppContext.BaseDirectory, ConstantAppLog.LogFolderName);
        }

        public bool IsEnabled(AppLogLevel level)
        {
            return level != AppLogLevel.Off && level >= MinimumLevel;
        }

        public void Debug(string message, Exception exception = null)
        {
            Write(AppLogLevel.Debug, message, exception);
        }

        public void Info(string message, Exception exception = null)
        {
            Write(AppLogLevel.Info, message, exception);
        }

        public void Warn(string message, Exception exception = null)
        {
            Write(AppLogLevel.Warn, message, exception);
        }

        public void Error(string message, Exception exception = null)
        {
            Write(AppLogLevel.Error, message, exception);
        }

        /// <summary>Writes one entry if its level is enabled.</summary>
        public void Write(AppLogLevel level, string message, Exception exception = null)
        {
            if (!IsEnabled(level))
            {
                return;
            }

            DateTime now = DateTime.Now;
            string text = Format(now, level, message, exception);

            lock (_sync)
            {
                if (WriteToStderr)
                {
                    try
                    {
                        Console.Error.WriteLine(text);
                    }
                    catch (Exception)
                    {
                        // stderr closed: nothing else to do
                    }
                }

                WriteToFile(now, text);
            }
        }

        /// <summary>
        /// One entry: time stamp, level and message (the exception's message when the message is empty),
        /// then, with an exception, its full text (type, message, inner exceptions, stack trace) on the next lines.
        /// </summary>
        public static string Format(DateTime time, AppLogLevel level, string message, Exception exception)
        {
            var sb = new StringBuilder();
            sb.Append(time.ToString(ConstantAppLog.LogLineDateFormat, CultureInfo.InvariantCulture));
            sb.Append(" [").Append(LevelName(level)).Append("] ");

            if (string.IsNullOrEmpty(message) && exception != null)
            {
                message = exception.Message;
            }

            sb.Append(message ?? string.Empty);

            if (exception != null)
            {
                sb.AppendLine();
                sb.Append(exception.ToString());
            }

            return sb.ToString();
        }

        /// <summary>Upper-case name of a level as it appears in a line.</summary>
        public static string LevelName(AppLogLevel level)
        {
            switch (level)
            {
                case AppLogLevel.Debug: return "DEBUG";
                case AppLogLevel.Info: return "INFO";
                case AppLogLevel.Warn: return "WARN";
                case AppLogLevel.Error: return "ERROR";
                default: return level.ToString().ToUpperInvariant();
            }
        }

        private string FilePathFor(DateTime day)
        {
            if (string.IsNullOrEmpty(LogDirectory))
            {
                return null;
            }

            string name = ConstantAppLog.LogFileNamePrefix
                          + day.ToString(ConstantAppLog.LogFileDateFormat, CultureInfo.InvariantCulture)
                          + ConstantAppLog.LogFileExtension;
            return Path.Combine(LogDirectory, name);
        }

        private void WriteToFile(DateTime now, string text)
        {
            if (_fileFailed)
            {
                return;
            }

            string path = FilePathFor(now);
            if (path == null)
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(LogDirectory);
                File.AppendAllText(path, text + Environment.NewLine, FileEncoding);
            }
            catch (Exception ex)
            {
                // the folder can't be written: keep logging to stderr only, and say so once
                _fileFailed = true;
                try
                {
                    Console.Error.WriteLine("log file " + path + " can't be written (" + ex.Message + "); logging to stderr only");
                }
                catch (Exception)
                {
                    // nothing else to do
                }
            }
        }
    }
}
