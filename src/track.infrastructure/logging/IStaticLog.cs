using System;

namespace track.infrastructure.logging
{
    /// <summary>
    /// The application log (<see cref="AppLog.Log"/>, <c>ILogicContext.Log</c>): one method per level,
    /// each with an optional exception whose type, message and stack trace are written after the message.
    /// </summary>
    public interface IStaticLog
    {
        /// <summary>Lowest level that is written.</summary>
        AppLogLevel MinimumLevel { get; set; }

        /// <summary>True when a line of this level would be written.</summary>
        bool IsEnabled(AppLogLevel level);

        void Debug(string message, Exception exception = null);

        void Info(string message, Exception exception = null);

        void Warn(string message, Exception exception = null);

        void Error(string message, Exception exception = null);
    }
}
