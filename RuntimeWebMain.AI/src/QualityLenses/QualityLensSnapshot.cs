/*
 * Immutable records that capture one quality lens evaluation: identifiers, evaluation time, answer
 * passport and per-step counts by entity and operation.
 */
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.QualityLenses;

/// <summary>
/// AuthorizedMatchCount is nullable, whereas DisplayedRowCount always holds a value.
/// </summary>
public sealed record QualityLensStepSnapshot(
    string StepId,
    string Entity,
    ProjectKnowledgeOperation Operation,
    long? AuthorizedMatchCount,
    int DisplayedRowCount,
    bool IsTruncated);

public sealed record QualityLensSnapshot(
    Guid SnapshotId,
    Guid LensId,
    Guid DefinitionVersionId,
    DateTime EvaluatedUtc,
    AiAnswerPassport AnswerPassport,
    IReadOnlyList<QualityLensStepSnapshot> Steps);
