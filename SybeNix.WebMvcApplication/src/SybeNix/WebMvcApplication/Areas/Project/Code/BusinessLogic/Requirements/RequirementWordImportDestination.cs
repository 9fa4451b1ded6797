using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>Represents the validated preview or chapter destination available to the Word importer.</summary>
public sealed record RequirementWordImportDestination(
   string Kind,
   int Id,
   ReqFolder Folder = null,
   ReqDocument Document = null,
   ReqChapter Chapter = null)
{
   /// <summary>Gets whether a full-document preview may expose existing-chapter replacement controls.</summary>
   public bool ExistingChapterHandlingAvailable => Document?.Chapters is { Count: > 0 };
}
