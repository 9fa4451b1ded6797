// Other names callers use for the log levels (see EnumAliasNames.cs): the desktop's log views filter by them.
using LogLevel = SybeNix.Runtime.Code.Sys.Logging.LogLevel;

public static class LogLevelNames
{
    extension(LogLevel)
    {
        /// <summary>Everything, down to the lowest level.</summary>
        public static LogLevel Debug => LogLevel.Lowest;

        /// <summary>The level of plain messages (a message logged without a level).</summary>
        public static LogLevel Info => LogLevel.Normal;
    }
}
