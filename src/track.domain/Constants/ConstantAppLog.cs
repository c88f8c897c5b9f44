namespace track.domain.Constants
{
    /// <summary>
    /// Names and formats used by the application log (<c>track.infrastructure.logging.AppLog</c>).
    /// </summary>
    public static class ConstantAppLog
    {
        /// <summary>Folder, under the application's directory, that holds the log files.</summary>
        public const string LogFolderName = "logs";

        /// <summary>Start of every log file name; the day and the extension follow.</summary>
        public const string LogFileNamePrefix = "time.track-";

        /// <summary>Day part of a log file name (one file per day).</summary>
        public const string LogFileDateFormat = "yyyyMMdd";

        /// <summary>Extension of the log files.</summary>
        public const string LogFileExtension = ".log";

        /// <summary>Time stamp at the start of every log line.</summary>
        public const string LogLineDateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        /// <summary>Environment variable with the lowest level written (Debug, Info, Warn, Error, Off).</summary>
        public const string LogLevelVariable = "TRACK_LOG_LEVEL";

        /// <summary>Environment variable with a folder to write the log files to, instead of the default one.</summary>
        public const string LogDirectoryVariable = "TRACK_LOG_DIR";

        /// <summary>Environment variable that, set to 0 or false, stops the copy of each line on stderr.</summary>
        public const string LogToStderrVariable = "TRACK_LOG_STDERR";

        /// <summary>Level written when nothing else is set.</summary>
        public const string DefaultLogLevel = "Info";
    }
}
