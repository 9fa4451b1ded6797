/*
 * Rewrites aliases in a text to their canonical terms and reports which glossary entries were used
 * and which aliases were ambiguous. Resolve filters candidates by active state, locale and basic
 * validity, groups them by normalized alias, and picks one winner per group by scope, priority,
 * content version, update time and id. Each winning alias is found with case- and
 * diacritic-insensitive whole-word search. Overlapping hits go to longer spans, the number of
 * distinct entries is capped, and the survivors are spliced in from right to left. Nothing is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RuntimeWebMain.AI.Glossary {
    /// <summary>Deterministically replaces approved project aliases during one in-memory request.</summary>
    public sealed class ProjectGlossaryResolver {
        /// <summary>
        /// Limit on distinct entries applied per call; entries beyond it are dropped and the final
        /// flag of the resolution is set.
        /// </summary>
        private const int MaximumResolutions = 24;
        /// <summary>
        /// Longer input is cut to this many chars before matching, and both the returned source and
        /// replaced text are built from the cut text.
        /// </summary>
        private const int MaximumInputLength = 20000;

        public ProjectGlossaryResolution Resolve(string text, string locale, IEnumerable<ProjectGlossaryCandidate> candidates) {
            ArgumentNullException.ThrowIfNull(candidates);
            var source = text ?? string.Empty;
            if (source.Length > MaximumInputLength)
                source = source[..MaximumInputLength];

            // A blank locale becomes "*", which LocaleMatches accepts for every candidate.
            var normalizedLocale = NormalizeLocale(locale);
            var active = candidates
                .Where(item => item.IsActive)
                .Where(item => LocaleMatches(item.Locale, normalizedLocale))
                .Where(IsSane)
                .ToArray();

            var resolved = new List<ProjectGlossaryCandidate>();
            var ambiguities = new List<ProjectGlossaryAmbiguity>();
            var replacements = new List<(int Start, int Length, string Canonical, Guid Id)>();

            // Longest aliases own overlapping text so "NR KC" cannot lose its
            // first word to the single-token "NR" mapping.
            foreach (var group in active
                .GroupBy(item => NormalizeKey(item.Alias), StringComparer.Ordinal)
                .OrderByDescending(item => item.Key.Length)) {
                // Project-scoped entries shadow global ones for the same alias; global entries are
                // used only when no project entry exists.
                var scoped = SelectScope(group);
                var topPriority = scoped.Max(item => item.Priority);
                // Ties on priority go to the higher ContentVersion, then the later UpdatedUtc,
                // then the lowest Id, so the winner is the same on every call.
                var top = scoped
                    .Where(item => item.Priority == topPriority)
                    .OrderByDescending(item => item.ContentVersion)
                    .ThenByDescending(item => item.UpdatedUtc)
                    .ThenBy(item => item.Id)
                    .ToArray();
                // Canonical terms are compared case-insensitively, so "KC" and "Kc" count as one
                // term and are not ambiguous; the spelling of top[0] is the one inserted.
                var canonicals = top.Select(item => item.CanonicalTerm).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
                if (canonicals.Length != 1) {
                    // An ambiguity is reported only if the alias occurs as a whole word in the
                    // text; in either case that alias is left unreplaced.
                    if (ContainsTerm(source, top[0].Alias))
                        ambiguities.Add(new ProjectGlossaryAmbiguity(top[0].Alias, canonicals, top.Select(item => item.Id).ToArray()));
                    continue;
                }

                var candidate = top[0];
                var occurrences = FindOccurrences(source, candidate.Alias).ToArray();
                foreach (var occurrence in occurrences)
                    replacements.Add((occurrence.Start, occurrence.Length, candidate.CanonicalTerm, candidate.Id));
                // Entries with no occurrence are not listed as resolved, so they cannot use up the
                // MaximumResolutions budget.
                if (occurrences.Length > 0)
                    resolved.Add(candidate);
            }

            var nonOverlapping = SelectNonOverlapping(replacements);
            var nonOverlappingIds = nonOverlapping.Select(item => item.Id).ToHashSet();
            // Keeps only entries that still own at least one span after overlap removal, in group
            // order, so longer aliases come first and the cap drops shorter ones.
            var representableIds = resolved.Where(item => nonOverlappingIds.Contains(item.Id)).Select(item => item.Id).Distinct().ToArray();
            var selectedIds = representableIds.Take(MaximumResolutions).ToHashSet();
            var appliedReplacements = nonOverlapping.Where(item => selectedIds.Contains(item.Id)).ToArray();
            // The last field is a reference string, for example "project-glossary:project:"
            // followed by the 32-digit Id and ":v3" for ContentVersion 3.
            var matches = resolved.Where(item => selectedIds.Contains(item.Id)).Select(item => new ProjectGlossaryMatch(
                item.Id,
                item.ScopeKind,
                item.Kind,
                item.Alias,
                item.CanonicalTerm,
                item.Description,
                item.ContentVersion,
                $"project-glossary:{item.ScopeKind.ToString().ToLowerInvariant()}:{item.Id:N}:v{item.ContentVersion}")).ToArray();

            var replaced = source;
            // Splicing from the highest Start down keeps every lower Start valid even when a
            // canonical term is longer or shorter than its alias.
            foreach (var item in appliedReplacements.OrderByDescending(item => item.Start))
                replaced = string.Concat(replaced.AsSpan(0, item.Start), item.Canonical.AsSpan(), replaced.AsSpan(item.Start + item.Length));

            return new ProjectGlossaryResolution(
                source,
                replaced,
                matches,
                ambiguities,
                (text ?? string.Empty).Length > MaximumInputLength || representableIds.Length > MaximumResolutions);
        }

        private static IReadOnlyList<ProjectGlossaryCandidate> SelectScope(IEnumerable<ProjectGlossaryCandidate> candidates) {
            var materialized = candidates.ToArray();
            var project = materialized.Where(item => item.ScopeKind == ProjectGlossaryResolutionScope.Project).ToArray();
            return project.Length == 0
                ? materialized.Where(item => item.ScopeKind == ProjectGlossaryResolutionScope.Global).ToArray()
                : project;
        }

        /// <summary>
        /// Rejects an empty Id, a blank alias or canonical term, and an alias that differs from its
        /// canonical term only in case or whitespace, such as "K  C" against "k c".
        /// </summary>
        private static bool IsSane(ProjectGlossaryCandidate candidate) =>
            candidate.Id != Guid.Empty
            && !string.IsNullOrWhiteSpace(candidate.Alias)
            && !string.IsNullOrWhiteSpace(candidate.CanonicalTerm)
            && !string.Equals(NormalizeKey(candidate.Alias), NormalizeKey(candidate.CanonicalTerm), StringComparison.Ordinal);

        private static IEnumerable<(int Start, int Length)> FindOccurrences(string text, string term) {
            if (term.Length == 0)
                yield break;

            var cursor = 0;
            while (cursor < text.Length) {
                // Matching ignores case and diacritics, so "café" also matches "cafe". The match
                // spans the number of chars it covers in the text, which may differ from term.Length.
                var index = IndexOfTerm(text, term, cursor, out var matchLength);
                if (index < 0)
                    yield break;

                // Letters, digits and '_' count as word characters, so "NR" is not found inside
                // "NRX" or "NR_1".
                // Advance by the matched length in the text, never by a normalized
                // length. Normalization can change code-unit count for
                // compatibility characters, which would either reread or skip
                // unrelated user text before replacements are applied later.
                // A rejected match advances by one char.
                if (IsBoundary(text, index - 1) && IsBoundary(text, index + matchLength)) {
                    yield return (index, matchLength);
                    // Math.Max guarantees the cursor moves forward even if the culture-aware
                    // search reports a zero-length match.
                    cursor = index + Math.Max(matchLength, 1);
                } else
                    cursor = index + 1;
            }
        }

        private static int IndexOfTerm(string text, string term, int start, out int matchLength) {
            // Searches only the slice from start, so the returned index is relative and is shifted
            // back to a position in the whole text.
            var index = CultureInfo.InvariantCulture.CompareInfo.IndexOf(
                text.AsSpan(start),
                term,
                CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace,
                out matchLength);
            return index < 0 ? index : index + start;
        }

        /// <summary>
        /// Uses the same whole-word rules as replacement and stops at the first hit.
        /// </summary>
        private static bool ContainsTerm(string text, string term) =>
            FindOccurrences(text, term).Any();

        private static bool IsBoundary(string text, int index) {
            // Positions before the start or past the end count as boundaries, so an alias at
            // either edge of the text still matches.
            return index < 0 || index >= text.Length || (!char.IsLetterOrDigit(text[index]) && text[index] != '_');
        }

        private static IReadOnlyList<(int Start, int Length, string Canonical, Guid Id)> SelectNonOverlapping(
            IEnumerable<(int Start, int Length, string Canonical, Guid Id)> candidates) {

            var selected = new List<(int Start, int Length, string Canonical, Guid Id)>();
            // Identical spans keep their first entry, which comes from the earlier, longer alias
            // group. The greedy pass then takes the longest spans first and the leftmost among
            // equals, so (0,5) for "NR KC" blocks (0,2) for "NR".
            foreach (var candidate in candidates.DistinctBy(item => (item.Start, item.Length)).OrderByDescending(item => item.Length).ThenBy(item => item.Start)) {
                if (!selected.Any(item => candidate.Start < item.Start + item.Length && item.Start < candidate.Start + candidate.Length))
                    selected.Add(candidate);
            }
            return selected;
        }

        private static string NormalizeKey(string value) {
            // Applies Unicode form C, collapses runs of spaces, tabs and line breaks into single
            // spaces, and lowercases; "  NR\tKC " becomes "nr kc".
            return string.Join(' ', value.Normalize().Split([' ', '\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)).ToLowerInvariant();
        }

        private static string NormalizeLocale(string value) {
            // For example, " en_GB " becomes "en-gb".
            return string.IsNullOrWhiteSpace(value) ? "*" : value.Trim().Replace('_', '-').ToLowerInvariant();
        }

        private static bool LocaleMatches(string candidate, string requested) {
            // A candidate for "en" matches a request for "en-gb", but not the reverse; the
            // candidate locale is compared as stored, ignoring only case.
            return candidate == "*" || requested == "*" || string.Equals(candidate, requested, StringComparison.OrdinalIgnoreCase)
                   || requested.StartsWith(candidate + "-", StringComparison.OrdinalIgnoreCase);
        }
    }
}
