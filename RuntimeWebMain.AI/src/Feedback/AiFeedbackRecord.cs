/*
 * Holds one AI feedback entry as an immutable positional record of pseudonyms, ids, enum
 * classifications and creation, modification and expiry times.
 */
using System;

namespace RuntimeWebMain.AI.Feedback;

/// <summary>
/// Record equality compares every property, so entries with the same FeedbackId but different
/// values are unequal.
/// </summary>
public sealed record AiFeedbackRecord(
    Guid FeedbackId,
    string ProjectPseudonym,
    string ActorPseudonym,
    string SubjectPseudonym,
    string FeatureId,
    string CapabilityId,
    AiFeedbackResultKind ResultKind,
    AiFeedbackSentiment Sentiment,
    AiFeedbackReason Reason,
    AiFeedbackOutcomeClass OutcomeClass,
    AiFeedbackSurface Surface,
    DateTime CreatedUtc,
    DateTime ModifiedUtc,
    DateTime ExpiresUtc);
