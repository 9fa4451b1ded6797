/*
 * Turns an evidence set into a snapshot. Each rich result becomes one step snapshot, and the
 * snapshot gets a new id, the lens and definition version ids, and the time the evidence was
 * generated. When no passport builder is passed in, AiAnswerPassportBuilder is used.
 */
using System;
using System.Linq;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.QualityLenses;

public sealed class QualityLensSnapshotFactory
{
    private readonly IAiAnswerPassportBuilder passportBuilder;

    public QualityLensSnapshotFactory(
        IAiAnswerPassportBuilder? answerPassportBuilder = null)
    {
        passportBuilder = answerPassportBuilder ?? new AiAnswerPassportBuilder();
    }

    public QualityLensSnapshot Create(
        Guid lensId,
        Guid definitionVersionId,
        ProjectAiChatEvidenceSet evidence)
    {
        ArgumentNullException.ThrowIfNull(evidence);
        // An existing passport is reused, and Refresh is called only when the evidence has none.
        var passport = evidence.AnswerPassport
            ?? passportBuilder.Refresh(evidence);
        var steps = evidence.RichResults
            .Select((result, index) =>
            {
                // Calculations are paired with results by position, not by id; a result with no
                // calculation at its index falls back to its own TotalCount.
                AiAnswerPassportCalculation? calculation = passport.Calculations
                    .ElementAtOrDefault(index);
                // A result without an export query is stored with an empty entity and the List
                // operation.
                return new QualityLensStepSnapshot(
                    result.ResultId,
                    result.ExportQuery?.Entity ?? string.Empty,
                    result.ExportQuery?.Operation
                        ?? ProjectKnowledgeOperation.List,
                    calculation?.AuthorizedMatchCount ?? result.TotalCount,
                    result.Rows.Count,
                    result.IsTruncated);
            })
            .ToArray();
        return new QualityLensSnapshot(
            Guid.NewGuid(),
            lensId,
            definitionVersionId,
            evidence.GeneratedUtc,
            passport,
            steps);
    }
}
