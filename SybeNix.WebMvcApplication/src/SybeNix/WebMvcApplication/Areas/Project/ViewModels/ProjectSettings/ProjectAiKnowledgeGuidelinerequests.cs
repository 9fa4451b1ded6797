/*
 * Carries AI knowledge guideline data: a positional record of a guideline's fields, plus save and
 * delete requests that name a guideline by Id and Revision. The save form adds attribute-validated
 * text, priority, scenarios, an active flag, validity dates and provider scope.
 */
using System.ComponentModel.DataAnnotations;

using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed record ProjectAiKnowledgeGuidelineSourceViewModel(
	Guid Id,
	string Title,
	string Content,
	string Scope,
	int ContentVersion,
	int Priority,
	bool OnPremisesOnly);

public sealed class ProjectAiKnowledgeGuidelineSaveRequest
{
	public Guid Id { get; set; }

	public long Revision { get; set; }

	/// <summary>
	/// Required also fails on empty or whitespace text, so an unbound Title left at string.Empty is
	/// invalid.
	/// </summary>
	[Required]
	[StringLength(200)]
	public string Title { get; set; } = string.Empty;

	[Required]
	[StringLength(12_000)]
	public string Content { get; set; } = string.Empty;

	public string[] ScenarioIds { get; set; } = Array.Empty<string>();

	/// <summary>
	/// Both bounds are inclusive: 100 passes and 101 fails.
	/// </summary>
	[Range(-100, 100)]
	public int Priority { get; set; }

	public bool IsActive { get; set; }

	public DateTime? ValidFromUtc { get; set; }

	public DateTime? ValidUntilUtc { get; set; }

	public AiKnowledgeGuidelineProviderScope ProviderScope { get; set; }
}

public sealed class ProjectAiKnowledgeGuidelineDeleteRequest
{
	public Guid Id { get; set; }

	public long Revision { get; set; }
}
