using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.KnowledgeGuidelines;

/// <summary>
/// Selects at most eight guidelines totalling at most 20,000 content characters.
/// </summary>
public sealed class AiKnowledgeGuidelineResolver
{
    public AiKnowledgeGuidelineResolution Resolve(
        IEnumerable<AiKnowledgeGuidelineCandidate> candidates,
        string scenarioId,
        AiDataZone dataZone,
        DateTime utcNow)
    {
        ArgumentNullException.ThrowIfNull(candidates);
        if (string.IsNullOrWhiteSpace(scenarioId))
        {
            throw new ArgumentException("Scenario is required.", nameof(scenarioId));
        }
        // Validity windows are compared against UTC values, so local or unspecified times are
        // rejected.
        if (utcNow.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("UTC timestamp required.", nameof(utcNow));
        }

        var eligible = candidates
            .Where(item => item.IsActive)
            .Where(item => !item.ValidFromUtc.HasValue || item.ValidFromUtc.Value <= utcNow)
            .Where(item => !item.ValidUntilUtc.HasValue || item.ValidUntilUtc.Value > utcNow)
            .Where(item => item.ScenarioIds.Contains(scenarioId, StringComparer.OrdinalIgnoreCase))
            .ToArray();
        // Guidelines flagged on-premises only are dropped unless the zone is NativeSou (on premises); the count
        // of dropped ones becomes GuidelineExclusionCount.
        var zoneSafe = eligible
            .Where(item => !item.OnPremisesOnly || dataZone == AiDataZone.NativeSou)
            .ToArray();
        var conflicts = new List<AiKnowledgeGuidelineConflict>();
        var selected = new List<AiKnowledgeGuidelineCandidate>();
        // Titles are grouped after trimming, lowercasing and collapsing whitespace, so "Tone
        // Rules" and " tone rules" count as duplicates.
        foreach (var group in zoneSafe.GroupBy(item => NormalizeTitle(item.Title), StringComparer.Ordinal))
        {
            var ordered = group
                .OrderByDescending(item => item.ScopeKind == AiKnowledgeGuidelineResolutionScope.Project)
                .ThenByDescending(item => item.Priority)
                .ThenByDescending(item => item.ContentVersion)
                .ThenByDescending(item => item.UpdatedUtc)
                .ThenBy(item => item.Id)
                .ToArray();
            // The first entry after ordering wins: project scope beats general, then higher
            // priority, newer content version, later update, and lowest Id as the final
            // deterministic tie-break.
            selected.Add(ordered[0]);
            // Any title shared by two or more candidates is reported as a conflict listing every
            // Id in ranked order, including the winner.
            if (ordered.Length > 1)
            {
                conflicts.Add(new AiKnowledgeGuidelineConflict(
                    group.Key,
                    ordered[0].Id,
                    [.. ordered.Select(item => item.Id)]));
            }
        }

        const int maximumGuidelines = 8;
        const int maximumContentCharacters = 20_000;
        var resolved = new List<AiResolvedKnowledgeGuideline>();
        var contentCharacters = 0;
        foreach (var item in selected
            .OrderByDescending(item => item.ScopeKind == AiKnowledgeGuidelineResolutionScope.Project)
            .ThenByDescending(item => item.Priority)
            .ThenByDescending(item => item.ContentVersion)
            .ThenBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase))
        {
            if (resolved.Count >= maximumGuidelines)
            {
                break;
            }
            // Stops at the first guideline that would exceed the character budget rather than
            // skipping it, so smaller lower-ranked guidelines never fill the remaining space.
            if (contentCharacters + item.Content.Length > maximumContentCharacters)
            {
                break;
            }
            contentCharacters += item.Content.Length;
            resolved.Add(new AiResolvedKnowledgeGuideline(
                item.Id,
                item.ScopeKind,
                item.ContentVersion,
                item.Title,
                item.Content,
                item.Priority,
                item.OnPremisesOnly,
                CreateSourceId(item)));
        }

        return new AiKnowledgeGuidelineResolution(
            resolved,
            [.. conflicts.OrderBy(item => item.NormalizedTitle, StringComparer.Ordinal)],
            GuidelineExclusionCount: eligible.Length - zoneSafe.Length,
            IsBudgetLimited: resolved.Count < selected.Count);
    }

    private static string NormalizeTitle(string value)
    {
        return string.Join(
            ' ',
            value.Trim()
                .ToLowerInvariant()
                .Split([' ', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries));
    }

    private static string CreateSourceId(AiKnowledgeGuidelineCandidate candidate)
    {
        return $"knowledge-guideline:{candidate.ScopeKind.ToString().ToLowerInvariant()}:{candidate.Id:N}:v{candidate.ContentVersion}";
    }
}
