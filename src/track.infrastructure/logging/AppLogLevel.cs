namespace track.infrastructure.logging
{
    /// <summary>
    /// Severity of a log line, lowest first; a log writes the lines at or above its minimum level.
    /// </summary>
    public enum AppLogLevel
    {
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3,
        /// <summary>Nothing is written.</summary>
        Off = 4
    }
}
