/*
 * Reads and creates canned external tool calls and external tool calls for one project. Public
 * getters call internal or private Core methods. These run a parameterized SQL query through the
 * project's data querier and return a raw DataRow, which the inherited LoadObjectFromRow or
 * LoadArrayFromTable turns into objects. Each query passes a DataCacheInformation named after the
 * table it reads. The factory methods set this manager as the owner of each new object.
 */
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools;

public sealed class ExternalToolCallManager : DBObjectsManagerBase
{
	/// <summary>
	/// Constructor
	/// </summary>
    public ExternalToolCallManager(Project project)
        : base(project)
	{
    }

	/// <summary>
	/// Creates new CannedExternalToolCall
	/// </summary>
	public CannedExternalToolCall CreateNewCannedExternalToolCall()
	{
		// Only constructs the object in memory with its owning manager set; nothing here writes to
		// the database.
		return new CannedExternalToolCall { OwningManager = this };
	}

	/// <summary>
	/// Creates new ExternalToolCall
	/// </summary>
	public ExternalToolCall CreateNewExternalToolCall()
	{
		return new ExternalToolCall { OwningManager = this };
	}

	public IEnumerable<CannedExternalToolCall> GetAllCannedExternalToolCalls()
	{
		// Returns all rows ordered by name; if loading yields null, the ?? fallback gives an empty
		// array so callers can always enumerate the result.
		return LoadArrayFromTable<CannedExternalToolCall>(Project.DataQuerier.ExecuteTable(@"SELECT *
					    FROM [CannedExternalToolCalls]
                        ORDER BY [Name]", Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("CannedExternalToolCalls"))) ?? Array.Empty<CannedExternalToolCall>();
	}
	public IEnumerable<ExternalToolCall> GetAllExternalToolCalls(CannedExternalToolCall cannedExternalToolCall)
	{
		return LoadArrayFromTable<ExternalToolCall>(Project.DataQuerier.ExecuteTable(@"SELECT *
					    FROM [ExternalToolCalls]
                        WHERE CannedExternalToolCallID = @ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", cannedExternalToolCall.ID)), new DataCacheInformation("ExternalToolCalls"))) ?? Array.Empty<ExternalToolCall>();
	}

	/// <summary>
	/// Get CannedExternalToolCall by ID
	/// </summary>
	public CannedExternalToolCall? GetCannedExternalToolCall(int id)
	{
		// Splitting the lookup into this getter and the Core method lets internal callers get the
		// raw row without building an object.
		return LoadObjectFromRow<CannedExternalToolCall>(GetCannedExternalToolCallByIDCore(id));
	}
	/// <summary>
	/// Get CannedExternalToolCall by ID
	/// </summary>
	internal DataRow? GetCannedExternalToolCallByIDCore(int id)
	{
		return Project.DataQuerier.ExecuteRow(@"SELECT *
					FROM [CannedExternalToolCalls]
					WHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation("CannedExternalToolCalls"));
	}
	/// <summary>
	/// Get ExternalToolCall by ID
	/// </summary>
	public ExternalToolCall? GetExternalToolCall(int id)
	{
		return LoadObjectFromRow<ExternalToolCall>(GetExternalToolCallByIDCore(id));
	}
	/// <summary>
	/// Get ExternalToolCall by ID
	/// </summary>
	internal DataRow? GetExternalToolCallByIDCore(int id)
	{
		return Project.DataQuerier.ExecuteRow(@"SELECT *
					FROM [ExternalToolCalls]
					WHERE [ID]=@ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", id)), new DataCacheInformation("ExternalToolCalls"));
	}

	/// <summary>
	/// Gets the ExternalToolCall for the TestCase.
	/// </summary>
	public ExternalToolCall? GetExternalToolCallByTestCase(TestCase testCase)
	{
		return LoadObjectFromRow<ExternalToolCall>(GetExternalToolCallByTestCaseCore(testCase));
	}

	/// <summary>
	/// Gets the ExternalToolCall row for the test case.
	/// </summary>
	private DataRow? GetExternalToolCallByTestCaseCore(TestCase testCase)
	{
		// A null or empty test case returns no row without querying; GetExternalToolCallByTestCase
		// then passes that null row to LoadObjectFromRow.
		if (testCase == null || testCase.IsEmpty)
		{
			return null;
		}

		// Matches on TestCaseID rather than ID. ExecuteRow yields a single row, so if several tool
		// calls share a test case only one is returned.
		return Project.DataQuerier.ExecuteRow(@"SELECT *
					FROM [ExternalToolCalls]
					WHERE [TestCaseID]=@ID", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@ID", testCase.ID)), new DataCacheInformation("ExternalToolCalls"));
	}

	/// <summary>
	/// Get CannedExternalToolCall by name 
	/// </summary>
	/// <param name="name"></param>
	public CannedExternalToolCall? GetCannedExternalToolCallByName(string name)
	{
		// Unlike the test case lookup, the name is not checked for null here before it is passed
		// as the @Name parameter.
		return LoadObjectFromRow<CannedExternalToolCall>(GetCannedExternalToolCallByNameCore(name));
	}
	/// <summary>
	/// Get CannedExternalToolCall by name 
	/// </summary>
	/// <param name="name"></param>
	internal DataRow? GetCannedExternalToolCallByNameCore(string name)
	{
		// The name is compared for equality, and only one row is returned.
		return Project.DataQuerier.ExecuteRow(@"SELECT *
						FROM [CannedExternalToolCalls]
						WHERE [Name] = @Name", Project.DataQuerier.CreateParameterCollection(Project.DataQuerier.CreateParameter("@Name", name)), new DataCacheInformation("CannedExternalToolCalls"));
	}
}
