/*
 * Compares two snapshots of a quality lens. With no previous snapshot the result is FirstSnapshot,
 * and with a different definition version it is DefinitionChanged; both carry no answer delta and
 * no steps. Otherwise each current step is matched to its previous step by step id. The result is
 * Changed when any step or the answer's authorized match count moved, and Unchanged otherwise.
 */
using System;
using System.Linq;

namespace RuntimeWebMain.AI.QualityLenses;

public static class QualityLensDiffBuilder
{
    public static QualityLensDiff Compare(
        QualityLensSnapshot? previous,
        QualityLensSnapshot current)
    {
        ArgumentNullException.ThrowIfNull(current);
        if (previous is null)
        {
            return new QualityLensDiff(
                QualityLensDiffKind.FirstSnapshot,
                null,
                null,
                0,
                Array.Empty<QualityLensStepDiff>());
        }
        if (previous.DefinitionVersionId != current.DefinitionVersionId)
        {
            return new QualityLensDiff(
                QualityLensDiffKind.DefinitionChanged,
                previous.SnapshotId,
                null,
                0,
                Array.Empty<QualityLensStepDiff>());
        }

        // ToDictionary throws if the previous snapshot repeats a step id, and ids are compared
        // case-sensitively.
        var previousSteps = previous.Steps.ToDictionary(
            step => step.StepId,
            StringComparer.Ordinal);
        // Only current steps are listed, so a step found only in the previous snapshot adds no
        // entry and no count.
        var steps = current.Steps.Select(step =>
        {
            // A new step has no old entry, so its match delta is null and its previous row count
            // is taken as 0: a new step with 12 rows shows a row delta of 12.
            previousSteps.TryGetValue(step.StepId, out var old);
            return new QualityLensStepDiff(
                step.StepId,
                old?.AuthorizedMatchCount,
                step.AuthorizedMatchCount,
                Delta(old?.AuthorizedMatchCount, step.AuthorizedMatchCount),
                old?.DisplayedRowCount ?? 0,
                step.DisplayedRowCount,
                step.DisplayedRowCount - (old?.DisplayedRowCount ?? 0));
        })
        .ToArray();
        var changedSources = steps.Count(step =>
            (step.AuthorizedMatchDelta ?? 0) != 0 || step.DisplayedRowDelta != 0);
        var answerDelta = Delta(
            previous.AnswerPassport.AuthorizedMatchCount,
            current.AnswerPassport.AuthorizedMatchCount);
        var answerChanged = (answerDelta ?? 0) != 0;
        var kind = answerChanged || changedSources > 0
            ? QualityLensDiffKind.Changed
            : QualityLensDiffKind.Unchanged;
        return new QualityLensDiff(
            kind,
            previous.SnapshotId,
            answerDelta,
            changedSources,
            steps);
    }

    private static long? Delta(long? previous, long? current)
    {
        if (!previous.HasValue || !current.HasValue)
        {
            return null;
        }
        // Subtracting in decimal cannot overflow; a current value of long.MaxValue minus a
        // previous value of -1 is out of long range and is clamped to long.MaxValue.
        var delta = current.Value - (decimal)previous.Value;
        return delta > long.MaxValue
            ? long.MaxValue
            : delta < long.MinValue
                ? long.MinValue
                : (long)delta;
    }
}
