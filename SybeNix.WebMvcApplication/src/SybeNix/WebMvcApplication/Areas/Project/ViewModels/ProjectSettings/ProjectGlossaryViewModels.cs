/*
 * Models for editing a glossary entry and for the requests a client posts back. The edit model is
 * init-only and fills the form. The save and delete requests carry Id and Revision back, and the
 * save request's annotations limit each field during model validation. A preview record returns a
 * capability id and token with an expiry, and the commit request carries those two values back.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectGlossaryEditViewModel
{
	public bool IsNew { get; init; }
	public Guid Id { get; init; }
	/// <summary>
	/// These defaults describe a new entry: version 1, kind Term, locale "*" and active.
	/// </summary>
	public int ContentVersion { get; init; } = 1;
	public long Revision { get; init; }
	public ProjectGlossaryTermKind Kind { get; init; } = ProjectGlossaryTermKind.Term;
	public string Locale { get; init; } = "*";
	public string Alias { get; init; } = string.Empty;
	public string CanonicalTerm { get; init; } = string.Empty;
	public string? Description { get; init; }
	public int Priority { get; init; }
	public bool IsActive { get; init; } = true;
	public bool HasConflict { get; init; }
}

public sealed class ProjectGlossarySaveRequest
{
	public Guid Id { get; set; }
	public long Revision { get; set; }
	[Required]
	[StringLength(16)]
	public string Locale { get; set; } = "*";
	public ProjectGlossaryTermKind Kind { get; set; }
	[Required]
	[StringLength(160)]
	public string Alias { get; set; } = string.Empty;
	[Required]
	[StringLength(240)]
	public string CanonicalTerm { get; set; } = string.Empty;
	[StringLength(1000)]
	public string? Description { get; set; }
	[Range(-100, 100)]
	public int Priority { get; set; }
	/// <summary>
	/// Unlike the edit model this defaults to false, so a post that omits the field binds an
	/// inactive entry.
	/// </summary>
	public bool IsActive { get; set; }
}

public sealed class ProjectGlossaryDeleteRequest
{
	public Guid Id { get; set; }
	public long Revision { get; set; }
}

public sealed record ProjectGlossaryPreviewViewModel(
	string CapabilityId,
	string PreviewToken,
	DateTimeOffset ExpiresAtUtc,
	string Summary,
	string? Title,
	string Operation,
	string RiskClass,
	JArray? Changes);

public sealed class ProjectGlossaryCommitRequest
{
	public string CapabilityId { get; set; } = string.Empty;
	public string PreviewToken { get; set; } = string.Empty;
}
