using System;
using track.domain.Constants;

namespace track.infrastructure.logging
{
    /// <summary>
    /// Entry point of the application log: <c>AppLog.Log.Error("", ex)</c>, <c>AppLog.Log.Debug(text)</c>, …
    /// (or <c>Log.…</c> with <c>using static track.infrastructure.logging.AppLog;</c>).
    /// The log is made on first use from the environment (<see cref="ConstantAppLog"/>) and can be replaced.
    /// </summary>
    public static class AppLog
    {
        private static readonly object Sync = new object();
        private static IStaticLog _log;

        /// <summary>The log in use; setting null makes a new one from the environment on next use.</summary>
        public static IStaticLog Log
        {
            get
            {
                IStaticLog log = _log;
                if (log != null)
                {
                    return log;
                }

                lock (Sync)
                {
                    if (_log == null)
                    {
                        _log = CreateFromEnvironment();
                    }

                    return _log;
                }
            }
            set
            {
                lock (Sync)
                {
                    _log = value;
                }
            }
        }

        /// <summary>
        /// Replaces the log with a file log; what is not given comes from the environment, then the defaults
        /// (the <c>logs</c> folder under the application's directory, level Info, copy on stderr).
        /// </summary>
        public static AppFileLog Configure(string logDirectory = null, AppLogLevel? minimumLevel = null, bool? writeToStderr = null)
        {
            var log = new AppFileLog(
                logDirectory ?? EnvironmentDirectory(),
                minimumLevel ?? EnvironmentLevel() ?? DefaultLevel(),
                writeToStderr ?? EnvironmentStderr() ?? true);
            Log = log;
            return log;
        }

        /// <summary>A file log set up from the environment variables named in <see cref="ConstantAppLog"/>.</summary>
        public static AppFileLog CreateFromEnvironment()
        {
            return new AppFileLog(
                EnvironmentDirectory(),
                EnvironmentLevel() ?? DefaultLevel(),
                EnvironmentStderr() ?? true);
        }

        /// <summary>Reads a level by name (any case, "warning" too) or number.</summary>
        public static bool TryParseLevel(string text, out AppLogLevel level)
        {
            level = AppLogLevel.Info;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            string value = text.Trim();
            if (string.Equals(value, "warning", StringComparison.OrdinalIgnoreCase))
            {
                level = AppLogLevel.Warn;
                return true;
            }

            if (string.Equals(value, "none", StringComparison.OrdinalIgnoreCase))
            {
                level = AppLogLevel.Off;
                return true;
            }

            return Enum.TryParse(value, true, out level) && Enum.IsDefined(typeof(AppLogLevel), level);
        }

        private static AppLogLevel DefaultLevel()
        {
            return TryParseLevel(ConstantAppLog.DefaultLogLevel, out AppLogLevel level) ? level : AppLogLevel.Info;
        }

        private static string EnvironmentDirectory()
        {
            string dir = Environment.GetEnvironmentVariable(ConstantAppLog.LogDirectoryVariable);
            return string.IsNullOrWhiteSpace(dir) ? null : dir;
        }

        private static AppLogLevel? EnvironmentLevel()
        {
            return TryParseLevel(Environment.GetEnvironmentVariable(ConstantAppLog.LogLevelVariable), out AppLogLevel level)
                ? level
                : (AppLogLevel?)null;
        }

        private static bool? EnvironmentStderr()
        {
            string value = Environment.GetEnvironmentVariable(ConstantAppLog.LogToStderrVariable);
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            value = value.Trim();
            return !(value == "0" || string.Equals(value, "false", StringComparison.OrdinalIgnoreCase)
                                  || string.Equals(value, "no", StringComparison.OrdinalIgnoreCase));
        }
    }
}
