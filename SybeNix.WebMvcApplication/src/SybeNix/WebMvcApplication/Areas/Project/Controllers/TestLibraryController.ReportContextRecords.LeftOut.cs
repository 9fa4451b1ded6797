// Left out of the build (README): second copies of types that build elsewhere with all these members, kept beside TestLibraryController.ReportContextRecords.cs.
    /// <summary>
    /// Context for attachment report actions. It has no result-only constructor, so every
    /// construction passes all five values.
    /// </summary>
    private sealed record AttachmentReportContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project, User User, TestUnit TestUnit, TestCase TestCase, IActionResult Result);
