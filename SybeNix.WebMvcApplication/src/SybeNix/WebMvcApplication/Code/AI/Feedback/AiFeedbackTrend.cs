/*
 * Holds one group of feedback figures as a positional record: optional feature and capability ids,
 * four classification values, a feedback count, a distinct-actor count and the latest feedback
 * time.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Feedback {
    using System.Data.Common;

    using Dapper;

    using Microsoft.Data.Sqlite;

    using RuntimeWebMain.AI.Feedback;

    using SybeNix.WebMvcApplication.Code.AI.Persistence;

    public sealed record AiFeedbackTrend(
        string? FeatureId,
        string? CapabilityId,
        AiFeedbackResultKind ResultKind,
        AiFeedbackSentiment Sentiment,
        AiFeedbackReason Reason,
        AiFeedbackOutcomeClass OutcomeClass,
        int FeedbackCount,
        int DistinctActorCount,
        System.DateTime LastFeedbackUtc);
}
