/*
 * Compares two snapshots of the same requirement and produces a deterministic report of changed
 * fields, added or removed test-case links, and the test cases that follow-up checks should look
 * at. Compare validates both snapshots first, then diffs the fields by key and the links by
 * test-case ID. It passes the results to CreateCandidates and carries both truncation flags
 * through unchanged. Every list is sorted by key or ID, so equal inputs give equal output, and the
 * input snapshots are only read.
 */
namespace RuntimeWebMain.AI.RequirementMaintenance;

/// <summary>
/// Vergleicht Anforderungs-Ausgangsstand und aktuellen Stand zu einem prüfbaren Bestandsbericht.
/// Der Typ ist ein DevExpress-unabhängiger Kernel und verändert keine Anforderung oder Testfalldaten.
/// </summary>
public sealed class RequirementMaintenanceAnalyzer
{
    /// <summary>
    /// Erzeugt einen deterministischen Vergleich und wählt eindeutige ID-Kandidaten für Folgeprüfungen aus.
    /// </summary>
    public RequirementMaintenanceComparison Compare(
        RequirementMaintenanceSnapshot baseline,
        RequirementMaintenanceSnapshot current)
    {
        // Validation must run first because it guarantees unique field keys and test-case IDs;
        // otherwise the ToDictionary calls below would throw on duplicates.
        Validate(baseline, nameof(baseline));
        Validate(current, nameof(current));

        if (baseline.RequirementId != current.RequirementId ||
            !string.Equals(baseline.RequirementReference, current.RequirementReference, StringComparison.Ordinal))
        {
            throw new ArgumentException("Ausgangsstand und aktueller Stand gehören nicht zur selben Anforderung.");
        }

        var fieldChanges = CompareFields(baseline.Fields, current.Fields);
        var linkChanges = CompareLinks(baseline.LinkedTestCases, current.LinkedTestCases);
        // Any field change counts as one shared reason, so only a true/false flag is passed rather
        // than the individual field changes.
        var candidates = CreateCandidates(baseline.LinkedTestCases, current.LinkedTestCases, fieldChanges.Count > 0, linkChanges);

        return new(fieldChanges, linkChanges, candidates, baseline.IsTruncated, current.IsTruncated);
    }

    private static IReadOnlyList<RequirementMaintenanceFieldChange> CompareFields(
        IReadOnlyList<RequirementMaintenanceField> baseline,
        IReadOnlyList<RequirementMaintenanceField> current)
    {
        var before = baseline.ToDictionary(item => item.Key, StringComparer.Ordinal);
        var after = current.ToDictionary(item => item.Key, StringComparer.Ordinal);
        var changes = new List<RequirementMaintenanceFieldChange>();

        // The union of keys from both sides, sorted ordinally, fixes the report order. For
        // example, keys {"b","a"} before and {"c"} after are visited as a, b, c.
        foreach (var key in before.Keys.Concat(after.Keys).Distinct(StringComparer.Ordinal).Order(StringComparer.Ordinal))
        {
            before.TryGetValue(key, out var oldField);
            after.TryGetValue(key, out var newField);
            // Validated fields never have a null Value, so a key that exists on only one side
            // never matches here. A missing side yields null, and null does not equal "" or any
            // other string.
            if (string.Equals(oldField?.Value, newField?.Value, StringComparison.Ordinal))
            {
                continue;
            }

            // For example, key "prio" absent before and "hoch" after becomes Added with old value
            // "" and new value "hoch".
            var kind = oldField is null
                ? RequirementMaintenanceChangeKind.Added
                : newField is null ? RequirementMaintenanceChangeKind.Removed : RequirementMaintenanceChangeKind.Changed;
            // The current display name wins when the field still exists, and a missing side is
            // reported as an empty string.
            changes.Add(new(key, newField?.DisplayName ?? oldField!.DisplayName, kind, oldField?.Value ?? string.Empty, newField?.Value ?? string.Empty));
        }

        return changes.ToArray();
    }

    private static IReadOnlyList<RequirementMaintenanceLinkChange> CompareLinks(
        IReadOnlyList<RequirementMaintenanceLinkedTestCase> baseline,
        IReadOnlyList<RequirementMaintenanceLinkedTestCase> current)
    {
        var before = baseline.ToDictionary(item => item.TestCaseId);
        var after = current.ToDictionary(item => item.TestCaseId);

        // Only IDs present on one side are reported, so a changed title under the same ID is not a
        // change. For example, before {3,5} and after {5,7} gives 3 Removed and 7 Added, in that
        // order.
        return before.Keys.Concat(after.Keys).Distinct().Order()
            .Where(id => !before.ContainsKey(id) || !after.ContainsKey(id))
            .Select(id => after.TryGetValue(id, out var item)
                ? new RequirementMaintenanceLinkChange(id, item.Title, RequirementMaintenanceChangeKind.Added)
                : new RequirementMaintenanceLinkChange(id, before[id].Title, RequirementMaintenanceChangeKind.Removed))
            .ToArray();
    }

    private static IReadOnlyList<RequirementMaintenanceImpactCandidate> CreateCandidates(
        IReadOnlyList<RequirementMaintenanceLinkedTestCase> baseline,
        IReadOnlyList<RequirementMaintenanceLinkedTestCase> current,
        bool fieldsChanged,
        IReadOnlyList<RequirementMaintenanceLinkChange> linkChanges)
    {
        // Current entries follow the baseline entries in the sequence, so Last() picks the current
        // title whenever the test case still exists.
        var allLinks = baseline.Concat(current)
            .GroupBy(item => item.TestCaseId)
            .ToDictionary(group => group.Key, group => group.Last().Title);
        var changedLinks = linkChanges.ToDictionary(item => item.TestCaseId);

        return allLinks
            .OrderBy(pair => pair.Key)
            .Select(pair =>
            {
                var reasons = new List<RequirementMaintenanceImpactReason>();
                // A field change marks every test case from either side as a candidate, including
                // removed links.
                if (fieldsChanged)
                {
                    reasons.Add(RequirementMaintenanceImpactReason.RequirementFieldsChanged);
                }

                if (changedLinks.TryGetValue(pair.Key, out var linkChange))
                {
                    reasons.Add(linkChange.Kind == RequirementMaintenanceChangeKind.Added
                        ? RequirementMaintenanceImpactReason.LinkAdded
                        : RequirementMaintenanceImpactReason.LinkRemoved);
                }

                // Test cases with no reason are filtered out. For example, with unchanged fields,
                // ID 5 linked on both sides produces no candidate.
                return reasons.Count == 0 ? null : new RequirementMaintenanceImpactCandidate(pair.Key, pair.Value, reasons);
            })
            .Where(item => item is not null)
            .ToArray()!;
    }

    /// <summary>Prüft einen persistierbaren Ausgangsstand ohne dessen innere Wertrechte zu verändern.</summary>
    public static void Validate(RequirementMaintenanceSnapshot snapshot, string parameterName)
    {
        ArgumentNullException.ThrowIfNull(snapshot, parameterName);
        // The reference must match the ID exactly, for example ID 42 requires "requirement:42".
        // The capture time must be a non-default UTC value, there must be 1 to 50 fields and at
        // most 1,000 links.
        if (!string.Equals(snapshot.ContractVersion, "requirement-maintenance/v1", StringComparison.Ordinal) ||
            snapshot.RequirementId <= 0 ||
            snapshot.RequirementReference != $"requirement:{snapshot.RequirementId}" ||
            string.IsNullOrWhiteSpace(snapshot.ObjectVersion) || snapshot.ObjectVersion.Length > 160 ||
            snapshot.CapturedUtc == default || snapshot.CapturedUtc.Kind != DateTimeKind.Utc ||
            snapshot.Fields.Count is < 1 or > 50 ||
            snapshot.LinkedTestCases.Count > 1_000)
        {
            throw new ArgumentException("Der Anforderungs-Ausgangsstand ist ungültig.", parameterName);
        }

        // Field keys must be unique under ordinal comparison and test-case IDs must be unique. The
        // same checks the comparison relies on when it builds its dictionaries.
        if (snapshot.Fields.Any(field => string.IsNullOrWhiteSpace(field.Key) || field.Key.Length > 160 ||
                                         string.IsNullOrWhiteSpace(field.DisplayName) || field.DisplayName.Length > 500 ||
                                         field.Value.Length > 32_000) ||
            snapshot.Fields.Select(field => field.Key).Distinct(StringComparer.Ordinal).Count() != snapshot.Fields.Count ||
            snapshot.LinkedTestCases.Any(testCase => testCase.TestCaseId <= 0 ||
                                                     string.IsNullOrWhiteSpace(testCase.Title) || testCase.Title.Length > 500) ||
            snapshot.LinkedTestCases.Select(testCase => testCase.TestCaseId).Distinct().Count() != snapshot.LinkedTestCases.Count)
        {
            throw new ArgumentException("Felder oder Testfallbezüge des Ausgangsstands sind ungültig.", parameterName);
        }
    }
}
