/*
 * Hands out SqliteConnection objects for AI administration storage.
 */
using Microsoft.Data.Sqlite;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    public interface IAiAdminDatabaseConnectionFactory
    {
        SqliteConnection CreateConnection();
    }
}
