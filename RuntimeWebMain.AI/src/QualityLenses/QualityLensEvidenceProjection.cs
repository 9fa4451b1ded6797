/*
 * Produces a viewer copy of an evidence set in which every rich result has ExportQuery set to
 * null. The input is left unchanged because the with-expressions build new records.
 */
using System;
using System.Linq;
using RuntimeWebMain.AI.ProjectChat;

namespace RuntimeWebMain.AI.QualityLenses;

public static class QualityLensEvidenceProjection
{
    public static ProjectAiChatEvidenceSet ForViewer(
        ProjectAiChatEvidenceSet evidence)
    {
        ArgumentNullException.ThrowIfNull(evidence);
        return evidence with
        {
            RichResults = evidence.RichResults.Select(
                result => result with { ExportQuery = null }).ToArray()
        };
    }
}
