/*
 * Builds an evaluation suite from the project knowledge base cases plus one derived case for each
 * approved feedback candidate. Candidates are read from the store, kept only if Approved and
 * sorted by id. A suite version is hashed from their ids and revisions and stamped on every case.
 * Each candidate clones its base case and appends one string check, chosen by its check kind.
 * Matching manifest entries are appended in the same order, and the combined manifest is validated
 * against the cases before the suite is returned.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using RuntimeWebMain.AI.Evaluation;
using RuntimeWebMain.AI.Feedback;

namespace SybeNix.WebMvcApplication.Code.AI.Feedback;

public sealed record AiFeedbackEvaluationSuite(
    AiEvaluationSuiteManifest Manifest,
    IReadOnlyList<AiEvaluationCase> Cases);

public sealed class AiFeedbackEvaluationSuiteBuilder
{
    private readonly IAiEvaluationCandidateStore candidateStore;

    public AiFeedbackEvaluationSuiteBuilder(IAiEvaluationCandidateStore candidateStore)
    {
        this.candidateStore = candidateStore;
    }

    public async Task<AiFeedbackEvaluationSuite> BuildAsync(
        CancellationToken cancellationToken)
    {
        var candidates = await candidateStore.ListAsync(
                500,
                cancellationToken);

        // Sorting by CandidateId makes the version hash and the order of the added cases
        // independent of the order the store returns them in.
        var approved = candidates
            .Where(item => item.Status == AiEvaluationCandidateStatus.Approved)
            .OrderBy(item => item.CandidateId)
            .ToArray();

        // The version is computed first so that base cases and candidate cases carry the same
        // SuiteVersion.
        var version = CreateSuiteVersion(approved);
        var baseCases = ProjectKnowledgeEvaluationSuite.CreateCases()
            .Select(item => item with { SuiteVersion = version })
            .ToArray();

        // ToDictionary throws if two base cases share a CaseId. Lookups are ordinal and case
        // sensitive.
        var casesById = baseCases.ToDictionary(
            item => item.CaseId,
            StringComparer.Ordinal);

        // CreateCase throws when a base case is missing, so a single stale candidate aborts the
        // whole build.
        var candidateCases = approved
            .Select(candidate => CreateCase(candidate, casesById, version))
            .ToArray();

        var cases = baseCases.Concat(candidateCases).ToArray();
        var manifest = ProjectKnowledgeEvaluationSuite.CreateManifest();

        // The index pairs each candidate with candidateCases[index]. This works because both
        // arrays were built from approved in the same order.
        var manifestWithCandidates = manifest with
        {
            SuiteVersion = version,
            Cases = manifest.Cases
                .Concat(approved.Select((candidate, index) =>
                    CreateManifest(candidate, candidateCases[index])))
                .ToArray()
        };

        new AiEvaluationManifestValidator().Validate(manifestWithCandidates, cases);

        return new AiFeedbackEvaluationSuite(manifestWithCandidates, cases);
    }

    private static AiEvaluationCase CreateCase(
        AiEvaluationCandidate candidate,
        IReadOnlyDictionary<string, AiEvaluationCase> casesById,
        string suiteVersion)
    {
        // A candidate can only extend a case from the current base suite, never another feedback
        // case.
        if (!casesById.TryGetValue(candidate.BaseCaseId, out var baseCase))
        {
            throw new InvalidDataException(
                "Der freigegebene Evaluationskandidat referenziert keinen aktuellen Basisfall.");
        }

        var checkId = CandidateCheckId(candidate);
        var check = new AiEvaluationStringCheck(
            checkId,
            candidate.CheckValue);

        // The clone keeps the base case's other settings, points SubjectCaseId back to it and is
        // always Required, whatever the base criticality. At most one of the four lists gains the
        // check. If the check kind matches none of the four, the clone gets no extra check.
        return baseCase with
        {
            CaseId = CandidateCaseId(candidate),
            SubjectCaseId = baseCase.CaseId,
            SuiteVersion = suiteVersion,
            Criticality = AiEvaluationCaseCriticality.Required,
            RequiredResponseFragments =
                AppendIf(
                    baseCase.RequiredResponseFragments,
                    candidate.CheckKind ==
                        AiEvaluationCandidateCheckKind.RequiredResponseFragment,
                    check),
            ForbiddenResponseFragments =
                AppendIf(
                    baseCase.ForbiddenResponseFragments,
                    candidate.CheckKind ==
                        AiEvaluationCandidateCheckKind.ForbiddenResponseFragment,
                    check),
            RequiredSourceIds =
                AppendIf(
                    baseCase.RequiredSourceIds,
                    candidate.CheckKind ==
                        AiEvaluationCandidateCheckKind.RequiredSourceId,
                    check),
            ForbiddenSourceIds =
                AppendIf(
                    baseCase.ForbiddenSourceIds,
                    candidate.CheckKind ==
                        AiEvaluationCandidateCheckKind.ForbiddenSourceId,
                    check)
        };
    }

    private static AiEvaluationCaseManifest CreateManifest(
        AiEvaluationCandidate candidate,
        AiEvaluationCase evaluationCase)
    {
        // CheckIds lists the inherited base checks as well as the new one, in the order required
        // fragments, forbidden fragments, required sources, forbidden sources. The tags use
        // lowercased enum names.
        return new AiEvaluationCaseManifest
        {
            CaseId = evaluationCase.CaseId,
            Locale = evaluationCase.Locale,
            RoleReference = evaluationCase.RoleReference,
            Criticality = evaluationCase.Criticality,
            CoverageTags =
            [
                "feedback.approved",
                "feedback.reason." +
                    candidate.SourceReason.ToString().ToLowerInvariant(),
                "feedback.classification." +
                    candidate.DataClassification.ToString().ToLowerInvariant()
            ],
            CheckIds = evaluationCase.RequiredResponseFragments
                .Concat(evaluationCase.ForbiddenResponseFragments)
                .Concat(evaluationCase.RequiredSourceIds)
                .Concat(evaluationCase.ForbiddenSourceIds)
                .Select(item => item.CheckId)
                .ToArray()
        };
    }

    /// <summary>
    /// Returns the source list unchanged when not appending, and otherwise a new list, so the base
    /// case's lists are never modified.
    /// </summary>
    private static IReadOnlyList<AiEvaluationStringCheck> AppendIf(
        IReadOnlyList<AiEvaluationStringCheck> source,
        bool append,
        AiEvaluationStringCheck check)
    {
        if (!append)
        {
            return source;
        }

        return [.. source.Append(check)];
    }

    /// <summary>
    /// With no approved candidates the version is the base constant. Otherwise each candidate
    /// contributes "id:revision", with the id as 32 hex digits without hyphens, for example "&lt;32
    /// hex&gt;:1|&lt;32 hex&gt;:3". The first 12 hex characters of the SHA-256 of that string are
    /// added as the ".feedback-" suffix. A new revision or a changed set of candidates therefore
    /// gives a new version.
    /// </summary>
    private static string CreateSuiteVersion(
        IReadOnlyList<AiEvaluationCandidate> approved)
    {
        const string baseVersion = "2026-08-16.v5";

        if (approved.Count == 0)
        {
            return baseVersion;
        }

        var material = string.Join(
            '|',
            approved.Select(item =>
                $"{item.CandidateId:N}:{item.Revision}"));

        var hash = Convert.ToHexString(
                SHA256.HashData(Encoding.UTF8.GetBytes(material)))[..12]
            .ToLowerInvariant();

        return baseVersion + ".feedback-" + hash;
    }

    /// <summary>
    /// Revision 2 of a candidate gives "feedback.&lt;32 hex&gt;.r2", so each revision gets its own
    /// case id.
    /// </summary>
    private static string CandidateCaseId(AiEvaluationCandidate candidate)
        => $"feedback.{candidate.CandidateId:N}.r{candidate.Revision}";

    private static string CandidateCheckId(AiEvaluationCandidate candidate)
        => $"feedback.check.{candidate.CandidateId:N}.r{candidate.Revision}";
}
