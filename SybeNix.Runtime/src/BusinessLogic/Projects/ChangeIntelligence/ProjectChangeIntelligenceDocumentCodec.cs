/*
 * Turns change-intelligence documents into JSON and back, and checks them against fixed limits.
 * Decode deserializes with strict options and passes the result to Validate. Validate collects
 * every issue in one pass through the Normalize helpers. Only when it finds none does it return a
 * copy with trimmed strings and sorted, deduplicated paths and ids. Encode validates first and
 * serializes that normalized copy.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;

public sealed class ProjectChangeIntelligenceDocumentCodec
{
	/// <summary>
	/// Property names must match their camelCase form exactly, and unknown JSON properties make
	/// deserialization throw. Enums are read and written only as names, and integer enum values are
	/// refused.
	/// </summary>
	private static readonly JsonSerializerOptions SerializerOptions = new()
	{
		PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
		PropertyNameCaseInsensitive = false,
		UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
		WriteIndented = false,
		Converters = { new JsonStringEnumConverter(null, false) }
	};

	/// <summary>
	/// Empty or whitespace input decodes to the Empty document as a valid result. JSON that is
	/// malformed or that the options reject becomes one invalid_json issue at the root instead of
	/// an exception.
	/// </summary>
	public ProjectChangeIntelligenceDecodeResult Decode(string json)
	{
		if (string.IsNullOrWhiteSpace(json))
			return ProjectChangeIntelligenceDecodeResult.Valid(ProjectChangeIntelligenceDocument.Empty);
		try
		{
			var document = JsonSerializer.Deserialize<ProjectChangeIntelligenceDocument>(json, SerializerOptions);
			return document == null ? Invalid("invalid_document", "$") : Validate(document);
		}
		catch (Exception ex) when (ex is JsonException or NotSupportedException) { return Invalid("invalid_json", "$"); }
	}

	public ProjectChangeIntelligenceDecodeResult Validate(ProjectChangeIntelligenceDocument document)
	{
		if (document == null) return Invalid("invalid_document", "$");
		List<ProjectChangeIntelligenceValidationIssue> issues = [];
		if (document.Version != 1)
			issues.Add(new("unsupported_version", "$.version"));
		// The upper bound leaves room for one increment, so the settings store's checked revision
		// + 1 cannot overflow for a document that passed this check.
		if (document.Revision < 0 || document.Revision > long.MaxValue - 1)
			issues.Add(new("invalid_revision", "$.revision"));
		// Missing collections are the only case that stops early, because the walks below need the
		// lists.
		if (document.Manifests == null || document.Mappings == null)
		{
			issues.Add(new("collections_required", "$"));
			return new(false, null, issues);
		}
		if (document.Manifests.Count > 100)
			issues.Add(new("too_many_manifests", "$.manifests"));
		if (document.Mappings.Count > 500)
			issues.Add(new("too_many_mappings", "$.mappings"));
		var manifests = NormalizeManifests(document.Manifests, issues);
		var mappings = NormalizeMappings(document.Mappings, issues);
		// The normalized lists replace the originals only when no issue was recorded. Otherwise
		// the result carries a null document.
		return issues.Count == 0 ? ProjectChangeIntelligenceDecodeResult.Valid(document with
		{
			Manifests = manifests,
			Mappings = mappings
		}) : new(false, null, issues);
	}

	/// <summary>
	/// This method throws instead of returning issues, so a caller that needs the issue list should
	/// call Validate.
	/// </summary>
	public string Encode(ProjectChangeIntelligenceDocument document)
	{
		var decoded = Validate(document);
		if (!decoded.IsValid || decoded.Document == null)
			throw new ArgumentException("The change-intelligence document is invalid.", nameof(document));
		return JsonSerializer.Serialize(decoded.Document, SerializerOptions);
	}

	static IReadOnlyList<ProjectChangeManifest> NormalizeManifests(
		IReadOnlyList<ProjectChangeManifest> manifests, ICollection<ProjectChangeIntelligenceValidationIssue> issues)
	{
		var result = new List<ProjectChangeManifest>(manifests.Count);
		HashSet<Guid> ids = new();
		HashSet<string> external = new(StringComparer.OrdinalIgnoreCase);
		for (var index = 0; index < manifests.Count; index++)
		{
			var item = manifests[index];
			var path = $"$.manifests[{index}]";
			if (item == null)
			{
				issues.Add(new("manifest_required", path));
				continue;
			}
			// An empty Guid is reported as missing, not as a duplicate. The first use of an id is
			// accepted, and each later repeat is reported.
			if (item.Id == Guid.Empty || !ids.Add(item.Id))
				issues.Add(new(item.Id == Guid.Empty ? "manifest_id_required" : "duplicate_manifest_id", $"{path}.id"));
			var title = Required(item.Title, 200, $"{path}.title", issues);
			var source = Required(item.SourceSystem, 100, $"{path}.sourceSystem", issues);
			var sourceId = Required(item.ExternalId, 300, $"{path}.externalId", issues);
			var build = Optional(item.BuildReference, 300, $"{path}.buildReference", issues);
			var branch = Optional(item.Branch, 300, $"{path}.branch", issues);
			var commit = Optional(item.CommitSha, 300, $"{path}.commitSha", issues);
			// Source and external id must be unique together, ignoring case. Required flags
			// control characters, so the newline joiner cannot occur inside a valid value.
			if (!external.Add(source + "\n" + sourceId))
				issues.Add(new("duplicate_external_id", $"{path}.externalId"));
			// A Local or Unspecified timestamp is rejected even when it is set.
			if (item.ChangedUtc == default || item.ChangedUtc.Kind != DateTimeKind.Utc)
				issues.Add(new("changed_utc_required", $"{path}.changedUtc"));
			if (!Enum.IsDefined(item.Status))
				issues.Add(new("invalid_status", $"{path}.status"));
			var paths = NormalizePaths(
				item.ChangedPaths,
				false,
				$"{path}.changedPaths",
				issues);
			result.Add(item with
			{
				Title = title,
				SourceSystem = source,
				ExternalId = sourceId,
				BuildReference = build,
				Branch = branch,
				CommitSha = commit,
				ChangedPaths = paths
			});
		}
		return result;
	}

	static IReadOnlyList<ProjectChangeMapping> NormalizeMappings(
		IReadOnlyList<ProjectChangeMapping> mappings, ICollection<ProjectChangeIntelligenceValidationIssue> issues)
	{
		var result = new List<ProjectChangeMapping>(mappings.Count);
		HashSet<Guid> ids = new();
		for (var index = 0; index < mappings.Count; index++)
		{
			var item = mappings[index];
			var path = $"$.mappings[{index}]";
			if (item == null)
			{
				issues.Add(new("mapping_required", path));
				continue;
			}
			if (item.Id == Guid.Empty || !ids.Add(item.Id))
				issues.Add(new(item.Id == Guid.Empty ? "mapping_id_required" : "duplicate_mapping_id", $"{path}.id"));
			var title = Required(item.Title, 200, $"{path}.title", issues);
			var component = Optional(item.Component, 200, $"{path}.component", issues);
			// The single pattern is wrapped in a one-element array so it goes through the same
			// path checks. A rejected pattern leaves PathPattern empty, and an invalid_path issue
			// is recorded.
			var patterns = NormalizePaths(
				new[] { item.PathPattern },
				true,
				$"{path}.pathPattern",
				issues);
			var requirements = NormalizeIds(item.RequirementIds, $"{path}.requirementIds", issues);
			var tests = NormalizeIds(item.TestCaseIds, $"{path}.testCaseIds", issues);
			if (requirements.Count == 0 && tests.Count == 0)
				issues.Add(new("mapping_links_required", path));
			result.Add(item with
			{
				Title = title,
				Component = component,
				PathPattern = patterns.FirstOrDefault() ?? string.Empty,
				RequirementIds = requirements,
				TestCaseIds = tests
			});
		}
		return result;
	}

	/// <summary>
	/// Each path is run through the path policy. The method needs between 1 and 2000 entries and
	/// returns them sorted and deduplicated, ignoring case.
	/// </summary>
	static IReadOnlyList<string> NormalizePaths(
		IReadOnlyList<string> paths, bool allowWildcards, string path,
		ICollection<ProjectChangeIntelligenceValidationIssue> issues)
	{
		if (paths == null || paths.Count == 0 || paths.Count > 2000)
		{
			issues.Add(new(paths == null || paths.Count == 0 ? "paths_required" : "too_many_paths", path));
			return Array.Empty<string>();
		}
		// The first spelling seen is kept. For example, [src\A.cs, src/a.cs] gives [src/A.cs] and
		// one duplicate_path issue.
		SortedSet<string> values = new(StringComparer.OrdinalIgnoreCase);
		foreach (var item in paths)
		{
			if (!ProjectChangeIntelligencePathPolicy.TryNormalizePath(item, allowWildcards, out var normalized))
				issues.Add(new("invalid_path", path));
			else if (!values.Add(normalized)) issues.Add(new("duplicate_path", path));
		}
		return values.ToArray();
	}

	/// <summary>
	/// Lists over 500 ids are flagged but still scanned, and every id must be positive. For
	/// example, [3, 1, 3] gives [1, 3] and one duplicate_link_id issue.
	/// </summary>
	static IReadOnlyList<int> NormalizeIds(
		IReadOnlyList<int> ids, string path, ICollection<ProjectChangeIntelligenceValidationIssue> issues)
	{
		if (ids == null)
		{
			issues.Add(new("links_required", path));
			return Array.Empty<int>();
		}
		if (ids.Count > 500)
			issues.Add(new("too_many_links", path));
		SortedSet<int> values = [];
		foreach (var item in ids)
			if (item <= 0) issues.Add(new("invalid_link_id", path));
			else if (!values.Add(item)) issues.Add(new("duplicate_link_id", path));
		return values.ToArray();
	}

	/// <summary>
	/// The trimmed text is returned even when it is invalid, so the caller keeps building its copy
	/// while issues pile up.
	/// </summary>
	static string Required(
		string value, int maximum, string path, ICollection<ProjectChangeIntelligenceValidationIssue> issues)
	{
		var text = (value ?? string.Empty).Trim();
		if (text.Length == 0) issues.Add(new("value_required", path));
		else if (text.Length > maximum || text.Any(char.IsControl))
			issues.Add(new("value_invalid", path));
		return text;
	}

	/// <summary>
	/// Unlike Required, an empty value is accepted and comes back as an empty string, including
	/// when the input was null.
	/// </summary>
	static string Optional(
		string value, int maximum, string path, ICollection<ProjectChangeIntelligenceValidationIssue> issues)
	{
		var text = (value ?? string.Empty).Trim();
		if (text.Length > maximum || text.Any(char.IsControl)) issues.Add(new("value_invalid", path));
		return text;
	}
	static ProjectChangeIntelligenceDecodeResult Invalid(string code, string path) =>
		ProjectChangeIntelligenceDecodeResult.Invalid(new ProjectChangeIntelligenceValidationIssue(code, path));
}
