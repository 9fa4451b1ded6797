namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>Returns the persisted Word-import outcome for the existing client message contract.</summary>
public sealed record RequirementWordImportResult(
   RequirementWordImportCode Code,
   int RequirementDocumentId,
   int ImportSuccessCount,
   int ImportErrorCount,
   int ReplacedCount,
   bool AreReplacedChaptersInUse,
   int SkippedCount,
   string Fingerprint,
   Exception DiagnosticException = null);
