namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>Contains the validated Word-import snapshot without writing visible requirement data.</summary>
public sealed record RequirementWordImportPreparation(
   RequirementWordImportCode Code,
   RequirementWordImportRequest Request,
   RequirementWordImportDestination Destination,
   IReadOnlyList<RequirementWordImportSourceItem> SourceItems,
   RequirementWordImportPreview Preview,
   string Fingerprint,
   Exception DiagnosticException = null);
