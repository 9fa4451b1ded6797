/*
 * View and request models for the admin page that lists, edits and saves AI knowledge guidelines.
 * The page model holds the list, an optional editor and a flag for a requested editor that was not
 * found. The edit model seeds the editor form, reusing the project-area scenario view model. The
 * save request is what the form posts back, and its AI validation attributes bound each field. Id
 * and Revision travel from edit model to save request.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

using System.ComponentModel.DataAnnotations;

using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed record AdminAiKnowledgeGuidelineListItemViewModel(
   Guid Id,
   long Revision,
   string Title,
   int ContentVersion,
   int Priority,
   bool IsActive,
   bool HasConflict,
   DateTime UpdatedUtc);

/// <summary>
/// Guidelines defaults to an empty array, so a view can enumerate it without a null check.
/// </summary>
public sealed class AdminAiKnowledgeGuidelinesViewModel
{
   public IReadOnlyList<AdminAiKnowledgeGuidelineListItemViewModel> Guidelines { get; init; } =
      Array.Empty<AdminAiKnowledgeGuidelineListItemViewModel>();
   /// <summary>
   /// Null when no editor is shown; RequestedEditorNotFound records that one was asked for but not
   /// produced.
   /// </summary>
   public AdminAiKnowledgeGuidelineEditViewModel? Editor { get; init; }
   public bool RequestedEditorNotFound { get; init; }
}

public sealed class AdminAiKnowledgeGuidelineEditViewModel
{
   public bool IsNew { get; init; }
   public Guid Id { get; init; }
   public long Revision { get; init; }
   public int ContentVersion { get; init; }
   public string Title { get; init; } = string.Empty;
   public string Content { get; init; } = string.Empty;
   /// <summary>
   /// A freshly built editor starts active and with Shared provider scope unless those values are
   /// set.
   /// </summary>
   public bool IsActive { get; init; } = true;
   public int Priority { get; init; }
   public DateTime? ValidFromUtc { get; init; }
   public DateTime? ValidUntilUtc { get; init; }
   public AiKnowledgeGuidelineProviderScope ProviderScope { get; init; } = AiKnowledgeGuidelineProviderScope.Shared;
   public IReadOnlyList<ProjectAiKnowledgeGuidelineScenarioViewModel> Scenarios { get; init; } =
      Array.Empty<ProjectAiKnowledgeGuidelineScenarioViewModel>();
   public bool HasConflict { get; init; }
}

public sealed class AdminAiKnowledgeGuidelineSaveRequest
{
   public Guid Id { get; set; }
   public long Revision { get; set; }
   /// <summary>
   /// Title must be present and at most 200 characters.
   /// </summary>
   [AiRequired]
   [AiStringLength(200)]
   public string Title { get; set; } = string.Empty;
   /// <summary>
   /// Content allows up to 12,000 characters, so a guideline can be long text while the title stays
   /// short.
   /// </summary>
   [AiRequired]
   [AiStringLength(12_000)]
   public string Content { get; set; } = string.Empty;
   /// <summary>
   /// Priority is bounded to the inclusive range -100 to 100, so for example 150 fails validation.
   /// </summary>
   [AiRange(-100, 100)]
   public int Priority { get; set; }
   public bool IsActive { get; set; }
   public DateTime? ValidFromUtc { get; set; }
   public DateTime? ValidUntilUtc { get; set; }
   public AiKnowledgeGuidelineProviderScope ProviderScope { get; set; }
   /// <summary>
   /// Holds the selected scenario ids and starts as an empty array, so no selection still yields a
   /// non-null array.
   /// </summary>
   public string[] ScenarioIds { get; set; } = Array.Empty<string>();
}
