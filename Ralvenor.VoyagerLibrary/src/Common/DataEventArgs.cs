namespace Ralvenor.VoyagerLibrary.Core.Data
{
    /// <summary>
    /// Lets a handler rewrite the SQL text before the querier sends it.
    /// </summary>
    public class ReplaceSpecificSqlEventArgs : EventArgs
    {
        public ReplaceSpecificSqlEventArgs(string sql)
        {
            Sql = sql;
        }

        public string Sql { get; set; }
    }

    /// <summary>
    /// Raised after a command changed data; names the related objects (tables) when known.
    /// </summary>
    public class DatabaseDataModifiedEventArgs : EventArgs
    {
        public DatabaseDataModifiedEventArgs(IList<string> relatedObjectNames)
        {
            RelatedObjectNames = relatedObjectNames;
        }

        public IList<string> RelatedObjectNames { get; }
    }
}

namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    /// <summary>
    /// Retry settings of AdoNetSimpleDatabaseProtector.
    /// </summary>
    public class AdoNetSimpleDatabaseProtectorInformation
    {
        public bool Use { get; set; } = true;
        public string Info { get; set; }
        public int RetryCount { get; set; } = 3;
        public int SleepDelaySeconds { get; set; } = 2;
        public bool DoGarbageCollectBeforeSleep { get; set; }
    }
}
