/*
 * Two records group quality-lens data: an evaluation result holding definition, snapshot, diff and
 * evidence, and a list item whose viewer snapshot may be null.
 */
using System.Security.Cryptography;
using RuntimeWebMain.AI.AnswerPassport;
using RuntimeWebMain.AI.ProjectChat;

namespace RuntimeWebMain.AI.QualityLenses;

public sealed record QualityLensEvaluationResult(
    QualityLensDefinition Definition,
    QualityLensSnapshot Snapshot,
    QualityLensDiff Diff,
    ProjectAiChatEvidenceSet Evidence);

public sealed record QualityLensListItem(
    QualityLensDefinition Definition,
    QualityLensSnapshot? ViewerSnapshot);
