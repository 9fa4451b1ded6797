// Left out of the build (README): second copies of types that build elsewhere with all these members, kept beside TestLibraryController.ExcelImportAndReportContextTypes.cs.
    public sealed record LibraryBulkJobRequest(Guid JobId);

    private sealed record ReviewStatusReportContext(
      Runtime.Code.BusinessLogic.Projects.Project? Project,
      Runtime.Code.BusinessLogic.UserManagement.User? User,
      Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit? TestUnit,
      Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase? TestCase,
      IActionResult Result);
