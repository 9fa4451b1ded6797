/*
 * Finds which test case candidates are affected by a change manifest. Analyze validates the input,
 * then matches every changed path against each mapping's path pattern. It keeps a candidate when a
 * matched mapping names its test case or one of its requirements. Items are sorted by title and
 * then by test case id, and changed paths that no mapping matched are listed separately.
 */
namespace RuntimeWebMain.AI.ChangeIntelligence;

public sealed class ProjectChangeImpactAnalyzer(
	ProjectPathPatternMatcher? matcher = null)
{
	/// <summary>
	/// A matcher can be passed in; otherwise a default one is created.
	/// </summary>
	private readonly ProjectPathPatternMatcher _matcher = matcher ?? new();

	public ProjectChangeImpactResult Analyze(
		ProjectChangeImpactInput input,
		CancellationToken cancellationToken = default)
	{
		ArgumentNullException.ThrowIfNull(input);
		Validate(input);
		// Keys are case-insensitive, so paths that differ only in case share one entry, and a path
		// with no matching mapping keeps an empty array.
		var pathMatches = new Dictionary<string, ProjectChangeImpactMapping[]>(StringComparer.OrdinalIgnoreCase);
		foreach (var path in input.Manifest.ChangedPaths)
		{
			cancellationToken.ThrowIfCancellationRequested();
			pathMatches[path] = input.Mappings
				.Where(mapping => _matcher.IsMatch(mapping.PathPattern, path))
				.ToArray();
		}

		var items = input.Candidates
			.Select(candidate => Impact(candidate, pathMatches))
			.Where(item => item is not null)
			.Cast<ProjectChangeImpactItem>()
			.OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase)
			.ThenBy(item => item.TestCaseId)
			.ToArray();
		// The last argument lists the changed paths whose match array stayed empty.
		return new(
			"project-change-impact/v1",
			input.Manifest.Id,
			items,
			pathMatches
				.Where(pair => pair.Value.Length == 0)
				.Select(pair => pair.Key)
				.Order()
				.ToArray());
	}

	private static ProjectChangeImpactItem? Impact(
		ProjectChangeImpactCandidate candidate,
		IReadOnlyDictionary<string, ProjectChangeImpactMapping[]> pathMatches)
	{
		var requirementIds = candidate.RequirementIds.ToHashSet();
		// Gives one (path, mapping) pair per match, so a mapping matched by several paths appears
		// once for each path.
		var matches = pathMatches
			.SelectMany(pair => pair.Value.Select(mapping => (Path: pair.Key, Mapping: mapping)))
			.Where(item => item.Mapping.TestCaseIds.Contains(candidate.TestCaseId)
				|| item.Mapping.RequirementIds.Any(requirementIds.Contains))
			.ToArray();
		if (matches.Length == 0)
			return null;

		var reasons = new List<ProjectChangeImpactReason>();
		// Example: candidate 42 with requirement 7 gets both reasons if mapping A lists test 42
		// and mapping B lists requirement 7.
		if (matches.Any(item => item.Mapping.TestCaseIds.Contains(candidate.TestCaseId)))
			reasons.Add(ProjectChangeImpactReason.DirectTestCaseMapping);
		if (matches.Any(item => item.Mapping.RequirementIds.Any(requirementIds.Contains)))
			reasons.Add(ProjectChangeImpactReason.MappedRequirement);
		// Only the first 20 sorted distinct paths are returned, and the final flag is true when
		// there were more; for example, 25 paths give 20 paths and true.
		var paths = matches.Select(item => item.Path).Distinct(StringComparer.OrdinalIgnoreCase).Order().ToArray();
		return new(
			candidate.TestCaseId,
			candidate.Title,
			candidate.Url,
			matches.Select(item => item.Mapping.Id).Distinct().Order().ToArray(),
			matches.Select(item => item.Mapping.Component)
				.Where(value => !string.IsNullOrWhiteSpace(value))
				.Distinct(StringComparer.CurrentCultureIgnoreCase)
				.Order()
				.ToArray(),
			paths.Take(20).ToArray(),
			reasons,
			paths.Length > 20);
	}

	private static void Validate(ProjectChangeImpactInput input)
	{
		if (input.Manifest is null || input.Manifest.Id == Guid.Empty || input.Manifest.ChangedPaths.Count == 0)
			throw new ArgumentException("Ein gültiger Change-Manifest ist erforderlich.", nameof(input));
		// The null check comes first, so GroupBy never reads Id from a null mapping.
		if (input.Mappings.Any(mapping => mapping is null || mapping.Id == Guid.Empty)
			|| input.Mappings.GroupBy(mapping => mapping.Id).Any(group => group.Count() > 1))
			throw new ArgumentException("Mappings benötigen eindeutige IDs.", nameof(input));
		if (input.Candidates.Any(candidate => candidate is null || candidate.TestCaseId <= 0
			|| string.IsNullOrWhiteSpace(candidate.Title) || string.IsNullOrWhiteSpace(candidate.Url)
			|| candidate.RequirementIds.Any(id => id <= 0))
			|| input.Candidates.GroupBy(candidate => candidate.TestCaseId).Any(group => group.Count() > 1))
			throw new ArgumentException("Impact-Kandidaten sind ungültig.", nameof(input));
	}
}
