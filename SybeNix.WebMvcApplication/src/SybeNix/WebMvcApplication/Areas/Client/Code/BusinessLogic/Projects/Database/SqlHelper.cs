namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Database
{
    /// <summary>
    /// Doubles single quotes for embedding text in SQL string literals; null and empty are returned
    /// unchanged.
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// Ersetzt einfache Anführungszeichen in einer SQL-Anweisung,
        /// so daß sie bei MS-SQL in SQL-Anweisungen verwendet werden können.
        /// (Im SQL-Statement wird '' ausgegeben, wenn ' benützt wird).
        /// </summary>
        public static string Escape(string sql)
        {
            if (!string.IsNullOrEmpty(sql))
            {
                return sql.Replace("'", "''");
            }
            return sql;
        }
    }
}
