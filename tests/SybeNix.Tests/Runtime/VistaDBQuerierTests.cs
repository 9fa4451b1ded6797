/*
 * Exercises the VistaDB querier against a fresh database file in a temporary folder. The
 * constructor creates the file and a TestCases table, and the tests then check schema queries and
 * transaction rollback. xUnit builds a new instance for each test, so each test gets its own
 * folder and table, and Dispose deletes the folder.
 */
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.Runtime.Code.Data.VistaDB;
using VistaDB.Provider;
using Xunit;

namespace SybeNix.Tests.Runtime;

public class VistaDBQuerierTests : IDisposable
{
    readonly string _folder = Directory.CreateTempSubdirectory("runtime-vistadb-").FullName;
    readonly AdoNetVistaDBQuerier _querier = new(false);

    public VistaDBQuerierTests()
    {
        var database = Path.Combine(_folder, "Project.vdb6");
        File.WriteAllBytes(database, []);
        _querier.ConnectionString = new SmartConnectionString(new VistaDBConnectionStringBuilder { DataSource = database }.ConnectionString);
        _querier.ExecuteNonQuery("CREATE TABLE [TestCases] ([ID] INT NOT NULL, [Name] NVARCHAR(200), [Remarks] NVARCHAR(200))");
    }

    public void Dispose() => Directory.Delete(_folder, true);

    void insert(int id, string name) =>
        _querier.ExecuteNonQuery("INSERT INTO [TestCases] ([ID], [Name]) VALUES (@ID, @Name)",
            _querier.CreateParameterCollection(_querier.CreateParameter("@ID", id), _querier.CreateParameter("@Name", name)));

    [Fact]
    public void Table_names_come_from_the_database_schema_and_a_missing_column_is_not_dropped()
    {
        // The same column is dropped twice, so the second call finds no Remarks column and must
        // pass without an exception.
        _querier.DropTableColumn(_querier.ConnectionString, "[TestCases]", "[Remarks]");
        _querier.DropTableColumn(_querier.ConnectionString, "[TestCases]", "[Remarks]");

        Assert.Equal(new[] { "TestCases" }, _querier.GetTableNames(_querier.ConnectionString));
        Assert.False(_querier.ContainsTableColumn("[TestCases]", "[Remarks]"));
    }

    [Fact]
    public void A_transaction_scope_disposed_without_commit_rolls_back()
    {
        // The first scope is disposed without Commit, so the row with ID 1 is rolled back. Only ID
        // 2 remains, which gives MAX 2 and COUNT 1.
        using (new AdoNetVistaDBTransactionScope(_querier))
            insert(1, "Login");
        using (var scope = new AdoNetVistaDBTransactionScope(_querier))
        {
            insert(2, "Logout");
            scope.Commit();
        }

        Assert.Equal(2, Convert.ToInt32(_querier.ExecuteValue("SELECT MAX([ID]) FROM [TestCases]")));
        Assert.Equal(1, Convert.ToInt32(_querier.ExecuteValue("SELECT COUNT(*) FROM [TestCases]")));
    }
}
