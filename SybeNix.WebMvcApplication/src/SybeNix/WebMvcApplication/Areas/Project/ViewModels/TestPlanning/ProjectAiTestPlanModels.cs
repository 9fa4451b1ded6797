/*
 * Request and view shapes for AI test plans: source and package-option records for display, a save
 * request carrying the plan's text sections and selected test plan ids, and a delete request
 * identified by id and revision. Validation and binding attributes on the save request set which
 * input is rejected and how blank fields arrive.
 */
using System.ComponentModel.DataAnnotations;
using SybeNix.Runtime.Code.BusinessLogic.Projects.TestPlanning;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestPlanning;

public sealed record ProjectAiTestPlanSourceViewModel(ProjectAiTestPlanSourceKind Kind, string Title, DateTime ObservedUtc);

public sealed record ProjectAiTestPlanPackageOptionViewModel(int Id, int Hash, string Title, bool IsSelected);

public sealed class ProjectAiTestPlanSaveRequest
{
   public Guid Id { get; init; }
   public long Revision { get; init; }
   public Guid ReleaseContextId { get; init; }
   /// <summary>
   /// Model validation fails when the title is missing, empty or longer than 200 characters.
   /// </summary>
   [Required][StringLength(200)]
   public string Title { get; init; } = string.Empty;
   /// <summary>
   /// Defaults to an empty array, so an omitted list binds as zero ids instead of null.
   /// </summary>
   public int[] TestPlanIds { get; init; } = Array.Empty<int>();
   /// <summary>
   /// With ConvertEmptyStringToNull set to false, model binding keeps a blank submitted section as
   /// "" instead of turning it into null, and the same holds for each section below.
   /// </summary>
   [DisplayFormat(ConvertEmptyStringToNull = false)] public string Goals { get; init; } = string.Empty;
   [DisplayFormat(ConvertEmptyStringToNull = false)] public string InScope { get; init; } = string.Empty;
   [DisplayFormat(ConvertEmptyStringToNull = false)] public string OutOfScope { get; init; } = string.Empty;
   [DisplayFormat(ConvertEmptyStringToNull = false)] public string TestTypes { get; init; } = string.Empty;
   [DisplayFormat(ConvertEmptyStringToNull = false)] public string Environments { get; init; } = string.Empty;
   [DisplayFormat(ConvertEmptyStringToNull = false)] public string Risks { get; init; } = string.Empty;
   [DisplayFormat(ConvertEmptyStringToNull = false)] public string Assumptions { get; init; } = string.Empty;
   [DisplayFormat(ConvertEmptyStringToNull = false)] public string EntryCriteria { get; init; } = string.Empty;
   [DisplayFormat(ConvertEmptyStringToNull = false)] public string ExitCriteria { get; init; } = string.Empty;
   public int Status { get; init; }
}

public sealed class ProjectAiTestPlanDeleteRequest
{
   public Guid Id { get; init; }
   public long Revision { get; init; }
}
