/*
 * Merges at most two resolved knowledge guidelines into a chat evidence set, or returns the input
 * unchanged when none are resolved. Base facts are cut so that base facts plus guideline facts
 * stay within 40. Each guideline adds one fact and one matching source, and the notes gain
 * conflict and exclusion counts. The truncation flag records any facts or guidelines that were
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RuntimeWebMain.AI.KnowledgeGuidelines;
using RuntimeWebMain.AI.ProjectChat;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines
{
    /// <summary>
    /// Ergänzt einen Chat-Evidenzsatz um aufgelöste Wissensleitlinien samt Quellenangaben.
    /// </summary>
    public static class AiKnowledgeGuidelineChatEvidenceAugmenter
    {
        /// <summary>
        /// Maximale Anzahl von Leitlinien-Fakten im Chat-Kontext.
        /// </summary>
        private const int MaximumChatGuidelines = 2;

        /// <summary>
        /// Maximale Zeichenzahl einer Leitlinie im Faktenkontext; längere Inhalte werden gekürzt.
        /// </summary>
        private const int MaximumContentCharacters = 4000;

        /// <summary>
        /// Maximale Gesamtzahl von Fakten im Evidenzsatz.
        /// </summary>
        private const int MaximumQueryFacts = 40;

        /// <summary>
        /// Erzeugt einen neuen Evidenzsatz aus Basiskontext und aufgelösten Leitlinien; die Gesamtzahl der Fakten bleibt begrenzt.
        /// </summary>
        public static ProjectAiChatEvidenceSet Add(ProjectAiChatEvidenceSet evidence, AiKnowledgeGuidelineResolution resolution)
        {
            ArgumentNullException.ThrowIfNull(evidence);
            ArgumentNullException.ThrowIfNull(resolution);

            AiResolvedKnowledgeGuideline[] applicableGuidelines = resolution.Guidelines.Take(MaximumChatGuidelines).ToArray();
            if (applicableGuidelines.Length == 0)
            {
                // Returns the same instance, so the notes and the truncation flag stay as they
                // were, even if the resolution reports conflicts or exclusions.
                return evidence;
            }

            // Reserves one slot per guideline. For example, two guidelines leave 38 base facts, so
            // the total never exceeds 40.
            int availableFacts = Math.Max(0, MaximumQueryFacts - applicableGuidelines.Length);
            List<ProjectAiChatFact> facts = evidence.Facts.Take(availableFacts).ToList();
            List<ProjectAiChatEvidenceSource> sources = evidence.Sources.ToList();

            foreach (AiResolvedKnowledgeGuideline guideline in applicableGuidelines)
            {
                // Longer content keeps its first 3999 characters plus an ellipsis. For example,
                // 4001 characters become exactly 4000.
                string truncatedContent = guideline.Content.Length <= MaximumContentCharacters
                    ? guideline.Content
                    : string.Concat(guideline.Content.AsSpan(0, MaximumContentCharacters - 1), "…");

                // The fact cites SourceId, and that same value is the key of the source added
                // below, which links the fact to its source.
                facts.Add(new ProjectAiChatFact(
                    $"knowledge-guideline:{guideline.Id:N}",
                    $"Freigegebene Wissensleitlinie „{guideline.Title}“ (Scope {guideline.ScopeKind}, Version {guideline.ContentVersion}): {truncatedContent}",
                    new[] { guideline.SourceId }));

                sources.Add(new ProjectAiChatEvidenceSource(
                    guideline.SourceId,
                    guideline.Title,
                    "knowledge_guideline",
                    evidence.ProjectReference,
                    guideline.SourceId,
                    $"/project/settings/ai-knowledge-guidelines/source/{guideline.Id:N}",
                    AiSensitivity.Internal));
            }

            // Drops this exact note (ordinal match) once guideline facts have been added; all
            // other notes are kept in order.
            List<string> notes = evidence.Notes
                .Where(note => !string.Equals(note, "Die Frage konnte keinem freigegebenen Datenraum sicher zugeordnet werden.", StringComparison.Ordinal))
                .ToList();

            if (resolution.Conflicts.Count > 0)
            {
                notes.Add($"{resolution.Conflicts.Count} Wissensleitlinien-Konflikt(e) wurden deterministisch aufgelöst.");
            }

            if (resolution.ExcludedByDataZoneCount > 0)
            {
                notes.Add($"{resolution.ExcludedByDataZoneCount} Wissensleitlinie(n) wurden wegen der Provider-Datenzone ausgeschlossen.");
            }

            // Flags truncation if the input was already truncated, if base facts were cut, if the
            // resolution itself was truncated, or if more than two guidelines were resolved. For
            // example, three resolved guidelines sets it.
            return evidence with
            {
                Facts = facts,
                Sources = sources,
                Notes = notes,
                IsTruncated = evidence.IsTruncated || evidence.Facts.Count > availableFacts || resolution.IsTruncated || resolution.Guidelines.Count > applicableGuidelines.Length
            };
        }
    }
}
