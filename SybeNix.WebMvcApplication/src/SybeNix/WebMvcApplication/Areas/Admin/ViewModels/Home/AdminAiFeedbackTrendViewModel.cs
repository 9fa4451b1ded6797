/*
 * One row of aggregated user feedback, grouped by feature, capability, result kind, sentiment,
 * reason and outcome.
 */
using RuntimeWebMain.AI.Feedback;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed record AdminAiFeedbackTrendViewModel(
    string FeatureId,
    string CapabilityId,
    AiFeedbackResultKind ResultKind,
    AiFeedbackSentiment Sentiment,
    AiFeedbackReason Reason,
    AiFeedbackOutcomeClass OutcomeClass,
    int FeedbackCount,
    int DistinctActorCount,
    DateTime LastFeedbackUtc);
