// Left out of the build (README): second copies of types that build elsewhere with all these members, kept beside McpToolCatalog.QualityReportQueryPlanAndQuestionPackTools.cs.
	// The backend runs the same typed plan as the authenticated Web screen; its
	// validators are deliberately closed and do not need a parallel regex subset.
	private static readonly string[] queryCaseFields = ["id", "name", "unitId", "unitName", "shortDescription", "scheduleEnabled", "scheduleType", "versionNumber", "createdUtc", "modifiedUtc", "tags", "description", "preconditions", "assumptions"];
	/// <summary>
	/// Every name here becomes an allowed field, filter and sort key for test_result steps. Adding
	/// or removing one changes what agents can request.
	/// </summary>
	private static readonly string[] queryResultFields = ["runId", "runNumber", "testEnvironmentId", "testEnvironmentName", "completedUtc", "origin", "outcomeModeCode", "outcomeModeName", "errorMessage", "testCaseId", "testCaseVersionNumber", "testCaseVersionDisplayName", "testCaseName", "testCaseDescription", "testCasePreconditions", "testCaseAssumptions", "testCaseUnitId", "testCaseUnitName", "testCaseShortDescription", "testCaseTags"];
