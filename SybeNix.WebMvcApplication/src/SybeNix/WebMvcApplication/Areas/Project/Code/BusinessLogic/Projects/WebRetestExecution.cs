using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;

/// <summary>A retest execution begun on the run screen, kept until its result is saved.</summary>
public sealed record WebRetestExecution(Guid ProjectId, int UserId, RetestExecutionEvidence Evidence);
