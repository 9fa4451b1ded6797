/*
 * Builds an in-memory inverted index over test case titles taken from a DataTable snapshot, then
 * ranks indexed cases by word-set similarity to a title or to another indexed case. The
 * constructor fills three maps keyed by case ID or by token. Ranking only reads those maps, and
 * HasSameTitles compares a later snapshot against them. Pairs whose differing words are one edit
 * apart get a score bonus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using SybeNix.WebMvcApplication.Code.Text;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    internal sealed class SimilarTestCaseIndex
    {
        private readonly Dictionary<int, HashSet<string>> tokensById = [];
        /// <summary>
        /// Each token lists the IDs whose titles contain it, so ranking scores only cases that
        /// share at least one token with the query.
        /// </summary>
        private readonly Dictionary<string, List<int>> idsByToken = new(StringComparer.Ordinal);
        private readonly Dictionary<int, string> titlesById = [];

        internal SimilarTestCaseIndex(DataTable snapshot, CancellationToken cancellationToken)
        {
            foreach (DataRow row in snapshot.Rows)
            {
                cancellationToken.ThrowIfCancellationRequested();
                int caseId = row.Field<int>("ID");
                string title = row.Field<string>("Title");
                // Dictionary.Add throws on a repeated ID, so snapshot IDs must be distinct.
                titlesById.Add(caseId, title);
                HashSet<string> tokens = TestCaseWordSimilarity.Tokenize(title, true);
                tokensById.Add(caseId, tokens);
                foreach (string token in tokens)
                {
                    if (!idsByToken.TryGetValue(token, out List<int> ids))
                    {
                        idsByToken.Add(token, ids = []);
                    }
                    ids.Add(caseId);
                }
            }
        }

        internal IEnumerable<int> CaseIds => tokensById.Keys;

        /// <summary>
        /// Returns false if a case was added, removed or retitled.
        /// </summary>
        internal bool HasSameTitles(DataTable snapshot) => snapshot.Rows.Count == titlesById.Count &&
            snapshot.AsEnumerable().All(row => titlesById.TryGetValue(row.Field<int>("ID"), out string title) && string.Equals(title, row.Field<string>("Title"), StringComparison.Ordinal));

        internal IEnumerable<(int CaseId, double Score)> Rank(string title,
            CancellationToken cancellationToken) => Rank(TestCaseWordSimilarity.Tokenize(title, true), cancellationToken);

        /// <summary>
        /// An unknown ID yields an empty sequence; a known case ranks against itself too.
        /// </summary>
        internal IEnumerable<(int CaseId, double Score)> Rank(int caseId,
            CancellationToken cancellationToken = default) => tokensById.TryGetValue(caseId, out HashSet<string> query) ?
                Rank(query, cancellationToken) : [];

        /// <summary>
        /// Evaluated lazily: scoring and cancellation checks run only during enumeration. Scores
        /// below 0.5 are dropped, and ties go to the lower ID.
        /// </summary>
        private IEnumerable<(int CaseId, double Score)> Rank(HashSet<string> query,
            CancellationToken cancellationToken) => query
            .Where(idsByToken.ContainsKey)
            .SelectMany(token => idsByToken[token])
            .Distinct()
            .Select(id => { cancellationToken.ThrowIfCancellationRequested(); return (CaseId: id, Score: Score(query, tokensById[id])); })
            .Where(candidate => candidate.Score >= 0.5)
            .OrderByDescending(candidate => candidate.Score)
            .ThenBy(candidate => candidate.CaseId);

        private static double Score(HashSet<string> query, HashSet<string> candidate)
        {
            double score = TestCaseWordSimilarity.Compare(query, candidate);
            if (score == 1) return score;
            // The bonus is 1.5 divided by both token counts combined; three tokens each gives 1.5
            // / 6 = 0.25.
            if (query.Where(token => !candidate.Contains(token)).Any(left =>
                candidate.Where(token => !query.Contains(token)).Any(right => OneEditApart(left, right))))
            {
                score += 1.5 / (query.Count + candidate.Count);
            }
            return score;
        }

        private static bool OneEditApart(string left, string right)
        {
            // Words shorter than four characters never match.
            if (Math.Min(left.Length, right.Length) < 4 || Math.Abs(left.Length - right.Length) > 1)
            {
                return false;
            }
            // Keeps left as the shorter word so the insertion check below runs one way only.
            if (left.Length > right.Length)
            {
                (left, right) = (right, left);
            }
            int common = 0;
            while (common < left.Length && left[common] == right[common])
            {
                common++;
            }
            // After the shared prefix this accepts either one substitution or an adjacent swap:
            // "form" vs "from" has common 1, o and r exchanged, and the tail "m" equal.
            if (left.Length == right.Length)
            {
                if (common == left.Length)
                {
                    return false;
                }
                return left.AsSpan(common + 1).SequenceEqual(right.AsSpan(common + 1)) || common + 1 < left.Length &&
                    left[common] == right[common + 1] && left[common + 1] == right[common] &&
                    left.AsSpan(common + 2).SequenceEqual(right.AsSpan(common + 2));
            }
            // Skipping the extra character in the longer word must leave equal tails: "logn" vs
            // "login" has common 3, and "n" equals "n".
            return left.AsSpan(common).SequenceEqual(right.AsSpan(common + 1));
        }
    }

    public sealed record SimilarTestCaseMatch(int Id, string Title, string Unit, bool High = false);
}
