/*
 * Builds trend rows from raw feedback records. Records are grouped by feature, capability, result
 * kind, sentiment, reason and outcome class. Each group gets a record count, a count of distinct
 * actor pseudonyms and its latest modification time, and the largest groups are returned first.
 */
using RuntimeWebMain.AI.Feedback;

namespace SybeNix.WebMvcApplication.Code.AI.Feedback;

public sealed class AiFeedbackAggregator
{
    /// <summary>
    /// Empty input returns an empty list. When two groups have the same count, the group with the
    /// more recent last feedback comes first.
    /// </summary>
    public IReadOnlyList<AiFeedbackTrend> Create(IReadOnlyList<AiFeedbackRecord> rows)
    {
        ArgumentNullException.ThrowIfNull(rows);
        // Only groups with at least three distinct pseudonyms become trends, so ten rows from two
        // actors are dropped. Pseudonyms are compared ordinally, which means values that differ
        // only in case count as separate actors.
        return [.. rows
            .GroupBy(item => new
            {
                item.FeatureId,
                item.CapabilityId,
                item.ResultKind,
                item.Sentiment,
                item.Reason,
                item.OutcomeClass
            })
            .Select(group => new
            {
                group.Key,
                FeedbackCount = group.Count(),
                DistinctActorCount = group
                    .Select(item => item.ActorPseudonym)
                    .Distinct(StringComparer.Ordinal)
                    .Count(),
                LastFeedbackUtc = group.Max(item => item.ModifiedUtc)
            })
            .Where(item => item.DistinctActorCount >= 3)
            .OrderByDescending(item => item.FeedbackCount)
            .ThenByDescending(item => item.LastFeedbackUtc)
            .Select(item => new AiFeedbackTrend(
                item.Key.FeatureId,
                item.Key.CapabilityId,
                item.Key.ResultKind,
                item.Key.Sentiment,
                item.Key.Reason,
                item.Key.OutcomeClass,
                item.FeedbackCount,
                item.DistinctActorCount,
                item.LastFeedbackUtc))];
    }
}
