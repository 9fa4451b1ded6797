/*
 * Checks that a suite manifest and its list of evaluation cases describe the same cases, throwing
 * ArgumentException at the first mismatch. Validate checks the manifest identifiers, pairs each
 * manifest entry with its case by ID and calls ValidateCase, then calls ValidateRubric. Every
 * identifier passes through RequireId, which enforces one stable-ID format. The validator keeps no
 * state between calls.
 */
using System.Text.RegularExpressions;

namespace RuntimeWebMain.AI.Evaluation;

public sealed partial class AiEvaluationManifestValidator
{
    public void Validate(AiEvaluationSuiteManifest manifest, IReadOnlyList<AiEvaluationCase> cases)
    {
        ArgumentNullException.ThrowIfNull(manifest);
        ArgumentNullException.ThrowIfNull(cases);

        RequireId(manifest.ManifestVersion, nameof(manifest.ManifestVersion));
        RequireId(manifest.SuiteId, nameof(manifest.SuiteId));
        RequireId(manifest.SuiteVersion, nameof(manifest.SuiteVersion));
        RequireId(manifest.FeatureId, nameof(manifest.FeatureId));

        // Empty on either side is rejected before any pairing, so the later loop always has work
        // to do.
        if (cases.Count == 0 || manifest.Cases.Count == 0)
            throw new ArgumentException(
                "Das Evaluationsmanifest muss mindestens einen Fall enthalten.",
                nameof(manifest));

        if (cases.Count != manifest.Cases.Count)
            throw new ArgumentException(
                "Manifest und Evaluationsf\u00e4lle besitzen unterschiedliche Umf\u00e4nge.",
                nameof(manifest));

        // ToDictionary throws if two cases share an ID, so duplicate case IDs fail here rather
        // than in the loop.
        var casesById = cases.ToDictionary(
            item => item.CaseId,
            StringComparer.Ordinal);
        var declared = new HashSet<string>(StringComparer.Ordinal);

        // Equal counts, unique manifest IDs and a lookup hit for each entry together make the
        // pairing one-to-one; for example, manifest IDs a and b against cases a and c fail on b.
        foreach (var item in manifest.Cases)
        {
            ArgumentNullException.ThrowIfNull(item);
            RequireId(item.CaseId, nameof(item.CaseId));

            if (!declared.Add(item.CaseId))
                throw new ArgumentException(
                    $"Die Manifest-Fall-ID '{item.CaseId}' ist doppelt.",
                    nameof(manifest));

            if (!casesById.TryGetValue(item.CaseId, out var evaluationCase))
                throw new ArgumentException(
                    $"Der Manifest-Fall '{item.CaseId}' besitzt keinen Evaluationsfall.",
                    nameof(manifest));

            ValidateCase(manifest, item, evaluationCase);
        }

        ValidateRubric(manifest.Rubric);
    }

    /// <summary>
    /// Requires the manifest entry and its case to agree on feature, suite version, locale, role
    /// and criticality, with ordinal comparison, and to declare exactly the case's check IDs.
    /// </summary>
    private static void ValidateCase(
        AiEvaluationSuiteManifest manifest,
        AiEvaluationCaseManifest item,
        AiEvaluationCase evaluationCase)
    {
        if (!string.Equals(
                evaluationCase.FeatureId,
                manifest.FeatureId,
                StringComparison.Ordinal)
            || !string.Equals(
                evaluationCase.SuiteVersion,
                manifest.SuiteVersion,
                StringComparison.Ordinal)
            || !string.Equals(
                evaluationCase.Locale,
                item.Locale,
                StringComparison.Ordinal)
            || !string.Equals(
                evaluationCase.RoleReference,
                item.RoleReference,
                StringComparison.Ordinal)
            || evaluationCase.Criticality != item.Criticality)
        {
            throw new ArgumentException(
                $"Der Manifest-Fall '{item.CaseId}' stimmt nicht mit seinem Evaluationsfall \u00fcberein.",
                nameof(manifest));
        }

        // Locale and role are format-checked only after the equality test, so a mismatch is
        // reported first even when the value is also malformed.
        RequireId(item.Locale, nameof(item.Locale));
        RequireId(item.RoleReference, nameof(item.RoleReference));
        ValidateUniqueIds(item.CoverageTags, "CoverageTag");
        ValidateUniqueIds(item.CheckIds, "CheckId");

        // Pools the check IDs from all four check lists and sorts them, so order and list
        // membership do not matter in the comparison below.
        var actualCheckIds = evaluationCase.RequiredResponseFragments
            .Concat(evaluationCase.ForbiddenResponseFragments)
            .Concat(evaluationCase.RequiredSourceIds)
            .Concat(evaluationCase.ForbiddenSourceIds)
            .Select(check => check.CheckId)
            .Order(StringComparer.Ordinal)
            .ToArray();

        // Both sides are sorted, so this compares them as multisets; the manifest IDs are already
        // unique, so a check ID repeated in the case can never match.
        if (!item.CheckIds.Order(StringComparer.Ordinal).SequenceEqual(
            actualCheckIds,
            StringComparer.Ordinal))
        {
            throw new ArgumentException(
                $"Der Manifest-Fall '{item.CaseId}' deklariert nicht exakt seine Checks.",
                nameof(manifest));
        }
    }

    /// <summary>
    /// Scores must lie in 1 to 5 and weights in 1 to 100, and at least one dimension with a unique
    /// ID is required.
    /// </summary>
    private static void ValidateRubric(AiEvaluationRubric rubric)
    {
        ArgumentNullException.ThrowIfNull(rubric);
        RequireId(rubric.RubricVersion, nameof(rubric.RubricVersion));

        if (rubric.MinimumAverageScore is < 1 or > 5
            || rubric.Dimensions.Count == 0)
        {
            throw new ArgumentException(
                "Die Evaluationsrubrik ist ung\u00fcltig.",
                nameof(rubric));
        }

        var dimensions = new HashSet<string>(StringComparer.Ordinal);

        foreach (var dimension in rubric.Dimensions)
        {
            ArgumentNullException.ThrowIfNull(dimension);
            RequireId(dimension.DimensionId, nameof(dimension.DimensionId));

            if (!dimensions.Add(dimension.DimensionId)
                || dimension.Weight is < 1 or > 100
                || dimension.MinimumScore is < 1 or > 5)
            {
                throw new ArgumentException(
                    $"Die Rubrikdimension '{dimension.DimensionId}' ist ung\u00fcltig.",
                    nameof(rubric));
            }
        }
    }

    /// <summary>
    /// Each value must be a stable ID and appear only once; the exception carries no parameter
    /// name, only the given label.
    /// </summary>
    private static void ValidateUniqueIds(
        IEnumerable<string> values,
        string name)
    {
        var set = new HashSet<string>(StringComparer.Ordinal);

        foreach (var value in values)
        {
            RequireId(value, name);

            if (!set.Add(value))
                throw new ArgumentException($"{name} '{value}' ist doppelt.");
        }
    }

    /// <summary>
    /// A stable ID is at most 200 characters, starts with a lowercase letter or digit, and
    /// continues with those or '.', '_' or '-'; "suite.v1" passes, "Suite" fails.
    /// </summary>
    private static void RequireId(string value, string name)
    {
        if (string.IsNullOrWhiteSpace(value)
            || value.Length > 200
            || !StableIdRegex().IsMatch(value))
        {
            throw new ArgumentException($"{name} ist keine g\u00fcltige stabile ID.");
        }
    }

    [GeneratedRegex(
        "^[a-z0-9][a-z0-9._-]*$",
        RegexOptions.CultureInvariant)]
    private static partial Regex StableIdRegex();
}
