using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;


namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;


/// <summary>
/// The persisted object that a bug tracker item is linked to.
/// </summary>
public sealed record DefectLinkOwner(
  string                  Kind,
  DBObjectBase            Object,
  IBugTrackerAware        BugTrackerAware,
  string                  Title,
  string                  Path,
  TestRun?                TestRun  = null,
  PlannedTestCaseVariant? Variant  = null);
