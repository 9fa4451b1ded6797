using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

namespace SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines
{
    /// <summary>
    /// Fachlicher Datensatz einer globalen Leitlinie mit Revision und letztem Bearbeiter.
    /// </summary>
    public sealed record AiKnowledgeGuidelineGlobalRecord(
        AiKnowledgeGuideline Guideline,
        long Revision,
        string ModifiedBy);

    /// <summary>
    /// Ergebnis eines revisionsgeprüften Schreibvorgangs.
    /// </summary>
    public sealed record AiKnowledgeGuidelineGlobalSaveResult(
        bool IsSuccess,
        bool IsConflict,
        long CurrentRevision,
        AiKnowledgeGuidelineGlobalRecord? Record,
        IReadOnlyList<AiKnowledgeGuidelineValidationIssue> Issues)
    {
        /// <summary>
        /// Erfolgreiches Schreibergebnis.
        /// </summary>
        public static AiKnowledgeGuidelineGlobalSaveResult Success(AiKnowledgeGuidelineGlobalRecord record)
        {
            // CurrentRevision is taken from the saved record, so callers can continue from the new
            // revision.
            return new AiKnowledgeGuidelineGlobalSaveResult(true, false, record.Revision, record, []);
        }

        /// <summary>
        /// Schreibkonflikt mit der aktuellen Revision.
        /// </summary>
        public static AiKnowledgeGuidelineGlobalSaveResult Conflict(long revision)
        {
            // Only the conflicting current revision is returned; there is no record and there are
            // no issues.
            return new AiKnowledgeGuidelineGlobalSaveResult(false, true, revision, null, []);
        }

        /// <summary>
        /// Ungültige Eingabe mit Validierungsproblemen.
        /// </summary>
        public static AiKnowledgeGuidelineGlobalSaveResult Invalid(IReadOnlyList<AiKnowledgeGuidelineValidationIssue> issues)
        {
            // -1 marks that no revision applies because nothing was written.
            return new AiKnowledgeGuidelineGlobalSaveResult(false, false, -1, null, issues);
        }
    }

    /// <summary>
    /// Ergebnis eines revisionsgeprüften Löschvorgangs.
    /// </summary>
    public sealed record AiKnowledgeGuidelineGlobalDeleteResult(bool IsSuccess, bool IsConflict, long CurrentRevision)
    {
        /// <summary>
        /// Erfolgreiches Löschergebnis.
        /// </summary>
        public static AiKnowledgeGuidelineGlobalDeleteResult Success()
        {
            // -1 is returned because a deleted entry has no current revision.
            return new AiKnowledgeGuidelineGlobalDeleteResult(true, false, -1);
        }

        /// <summary>
        /// Löschkonflikt mit der aktuellen Revision.
        /// </summary>
        public static AiKnowledgeGuidelineGlobalDeleteResult Conflict(long revision)
        {
            return new AiKnowledgeGuidelineGlobalDeleteResult(false, true, revision);
        }

        /// <summary>
        /// Der Eintrag ist nicht vorhanden.
        /// </summary>
        public static AiKnowledgeGuidelineGlobalDeleteResult Missing()
        {
            // Missing is told apart from Conflict only by IsConflict being false; both have
            // IsSuccess false.
            return new AiKnowledgeGuidelineGlobalDeleteResult(false, false, -1);
        }
    }
}
