/*
 * Prepares the custom-field part of a vendor migration package. It gathers field names from the
 * package and checks the caller's omit, map or create decision for each one. It then resolves each
 * field to the single attribute style of the folders its cases go to, and normalizes the case
 * values to the chosen type. PrepareFields drives this through ReadFields, FieldOptions,
 * SuggestFieldType and TryNormalizeValues. SourceHash later uses the resulting bindings, so a
 * case's hash follows its imported field values. Bad decisions or values become diagnostics
 * flagged true, and only the affected field is skipped.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationService
{
    /// <summary>
    /// Rows are ordered by OrderPosition with ID as tie-breaker, so fields sharing a position still
    /// come back in a fixed order; each row loads into a fresh field from the attribute manager.
    /// </summary>
    private static AttributeStyleField[] ReadFields(Project project, int styleId) =>
        TestCaseVersionService.Rows(
            project,
            "SELECT * FROM [AttributeStyleFields] WHERE [AttributeStyleID]=@Style " +
            "ORDER BY [OrderPosition], [ID]",
            ("@Style", styleId))
            .Select(row =>
            {
                AttributeStyleField attributeField = project.AttributeManager.CreateNewAttributeStyleField();
                attributeField.Load(row);
                return attributeField;
            }).ToArray();

    /// <summary>
    /// Only fields whose control type maps to an import type are offered, sorted by name
    /// case-insensitively and then by id, so same-named fields from different styles keep a stable
    /// order; the role check supplies the permission flag that PrepareFields later reads as
    /// CanCreate.
    /// </summary>
    private static VendorMigrationFieldOptions FieldOptions(
        Project project,
        ReleaseReviewTransaction tx,
        User user,
        IEnumerable<AttributeStyleField> fields) =>
        new(
            project.ObjectPermissionManager.HasLibraryManagerRole(tx, user),
            fields.Where(field => ImportType(field.FieldType) is not null).Select(field =>
                new VendorMigrationFieldOption(field.ID, field.Name, ImportType(field.FieldType)!))
                .OrderBy(field => field.Name, StringComparer.OrdinalIgnoreCase).ThenBy(field => field.Id).ToArray());

    private static PreparedFields PrepareFields(
        Project project,
        ReleaseReviewTransaction tx,
        User user,
        TestUnit root,
        VendorMigrationPackage package,
        IReadOnlyDictionary<string, TestUnit> fieldTargets)
    {
        // Declared names and every case attribute key merge case-insensitively, so "Priority" and
        // "priority" are one field; sorting keeps results and candidates in a stable order.
        string[] names = (package.FieldNames ?? []).Concat(package.Cases.SelectMany(source => source.Attributes.Keys))
            .Distinct(StringComparer.OrdinalIgnoreCase).Order(StringComparer.OrdinalIgnoreCase).ToArray();
        List<VendorMigrationDiagnostic> diagnostics = [.. package.Diagnostics];
        // More than 250 distinct names aborts field preparation: no bindings, results or
        // candidates, and null options.
        if (names.Length > 250)
            return new PreparedFields(root, [], [], [.. diagnostics,
                new VendorMigrationDiagnostic("CustomFieldLimitExceeded", "", 0, "", true)], [], null);
        Dictionary<string, VendorMigrationFieldDecision> decisions = new(StringComparer.OrdinalIgnoreCase);
        foreach (KeyValuePair<string, VendorMigrationFieldDecision> item in package.FieldDecisions ?? [])
        {
            (string source, VendorMigrationFieldDecision decision) = item;
            // A decision is rejected if its key is empty or over 300 characters, it is null, it
            // names no field in the package, it fails ValidDecision, or it repeats a key
            // case-insensitively ("Owner" then "owner" reports the second); a rejected decision is
            // not recorded, so that field falls back to omitted.
            if (source.Length is 0 or > 300 || decision is null ||
                !names.Contains(source, StringComparer.OrdinalIgnoreCase) || !ValidDecision(decision) ||
                !decisions.TryAdd(source, decision))
                diagnostics.Add(new VendorMigrationDiagnostic("InvalidFieldDecision", "", 0, source, true));
        }
        // This runs after the decision loop so that invalid decisions are still reported when the
        // package has no fields.
        if (names.Length == 0)
            return new PreparedFields(root, [], [], diagnostics.ToArray(), [], null);
        // Each field maps case ExternalId to raw value; blank values are skipped, and TryAdd keeps
        // the first value when one case carries the same name in two casings.
        Dictionary<string, Dictionary<string, string>> values = names.ToDictionary(
            name => name, _ => new Dictionary<string, string>(StringComparer.Ordinal), StringComparer.OrdinalIgnoreCase);
        Dictionary<string, VendorMigrationCase> casesById = package.Cases.ToDictionary(source => source.ExternalId, StringComparer.Ordinal);
        foreach (VendorMigrationCase source in package.Cases)
            foreach ((string field, string value) in source.Attributes)
                if (!string.IsNullOrWhiteSpace(value)) values[field].TryAdd(source.ExternalId, value);
        bool enabled = AttributesEnabled(project, tx);
        // Styles are keyed by target folder unit id, with null when a unit has no effective style;
        // with attributes disabled nothing is looked up and every non-omitted decision later fails
        // the enabled check.
        Dictionary<int, AttributeStyle?> styles = enabled
            ? fieldTargets.Values.DistinctBy(unit => unit.ID).ToDictionary(unit => unit.ID, unit => EffectiveStyle(project, tx, unit))
            : [];
        // Each distinct style's fields are read only once, however many folders share it.
        Dictionary<int, AttributeStyleField[]> fields = styles.Values.OfType<AttributeStyle>().DistinctBy(style => style.ID)
            .ToDictionary(style => style.ID, style => ReadFields(project, style.ID));
        VendorMigrationFieldOptions options = enabled
            ? FieldOptions(project, tx, user, fields.Values.SelectMany(fields => fields))
            : new(false, []);
        List<FieldBinding> bindings = [];
        List<VendorMigrationFieldResult> results = [];
        List<VendorMigrationFieldCandidate> candidates = [];
        HashSet<(int Style, string Name)> targetFields = [];
        foreach (string name in names)
        {
            Dictionary<string, string> source = values[name];
            string suggested = SuggestFieldType(source.Values);
            candidates.Add(new VendorMigrationFieldCandidate(name, suggested));
            VendorMigrationFieldDecision? decision = decisions.GetValueOrDefault(name);
            // Fields with no valid decision count every case in the package as skipped.
            if (decision is null || decision.Action is "omit")
            {
                results.Add(new VendorMigrationFieldResult(name, null, "FieldOmitted", 0, package.Cases.Length));
                continue;
            }
            // Only the folders of cases that carry a value decide the style; if no case has one,
            // every case's folder counts. Styles are compared by id, with a missing style as 0.
            AttributeStyle?[] targetStyles = source.Count > 0
                ? source.Keys.Select(id => styles.GetValueOrDefault(fieldTargets[casesById[id].FolderPath].ID))
                    .DistinctBy(style => style?.ID ?? 0).ToArray()
                : [.. casesById.Keys.Select(id => styles.GetValueOrDefault(fieldTargets[casesById[id].FolderPath].ID))
                    .DistinctBy(style => style?.ID ?? 0)];
            // Values landing in two styles, or in one style and none, cannot bind to a single
            // field, so style stays null and the check below rejects the field.
            AttributeStyle? style = targetStyles.Length == 1 ? targetStyles[0] : null;
            AttributeStyleField[] existingFields = style is null ? [] : fields[style.ID];
            // A mapped id must belong to the resolved style; an id from any other style leaves
            // existing null and the type check fails.
            AttributeStyleField? existing = decision.Action is "map"
                ? existingFields.SingleOrDefault(field => field.ID == decision.TargetFieldId)
                : null;
            // For "create" the name defaults to the source name and is trimmed; the type defaults
            // to the suggested one.
            string? targetName = decision.Action is "create" ? (decision.Name ?? name).Trim() : existing?.Name;
            string? type = decision.Action is "create" ? decision.FieldType ?? suggested : existing is null ? null :
                ImportType(existing.FieldType);
            // Target names are keyed per style in upper invariant form, so "Owner" mapped and
            // "owner" created in the same style collide and the later field in name order is
            // rejected.
            if (!enabled || targetStyles.Length != 1 || targetName is not { Length: > 0 and <= 300 } ||
                type is null || (decision.Action is "create" && !options.CanCreate) ||
                !targetFields.Add((style?.ID ?? 0, targetName.ToUpperInvariant())))
            {
                diagnostics.Add(new VendorMigrationDiagnostic("InvalidFieldDecision", "", 0, name, true));
                continue;
            }
            if (decision.Action is "create")
            {
                // "create" reuses one existing field with the same trimmed name when its import
                // type matches; two such fields, or one of another type, reject the decision.
                AttributeStyleField[] matches = existingFields.Where(field => string.Equals(
                    field.Name.Trim(), targetName, StringComparison.OrdinalIgnoreCase)).ToArray();
                if (matches.Length > 1 || matches.Length == 1 && ImportType(matches[0].FieldType) != type)
                {
                    diagnostics.Add(new VendorMigrationDiagnostic("InvalidFieldDecision", "", 0, name, true));
                    continue;
                }
                existing = matches.SingleOrDefault();
            }
            // A field the package flagged as ambiguous is rejected, and so is a field where any
            // single value fails normalization.
            if (package.Diagnostics.Any(item => item.Code is "AmbiguousCustomField" &&
                string.Equals(item.Detail, name, StringComparison.OrdinalIgnoreCase)) ||
                !TryNormalizeValues(source, type, existing, out Dictionary<string, string> normalized))
            {
                diagnostics.Add(new VendorMigrationDiagnostic("InvalidFieldValue", "", 0, name, true));
                continue;
            }
            bindings.Add(new FieldBinding(name, targetName, type, decision.Action, style, existing, normalized));
            // A bound field whose values are all blank is still reported as "FieldOmitted"; the
            // counts are cases with a value and cases without.
            results.Add(new VendorMigrationFieldResult(name, targetName, source.Count is 0 ? "FieldOmitted" : "FieldImported",
                source.Count, package.Cases.Length - source.Count));
        }
        HashSet<string> selected = bindings.Select(binding => binding.Source).ToHashSet(StringComparer.OrdinalIgnoreCase);
        // UnsupportedAttributes diagnostics are dropped in every case, and
        // UnsupportedColumnOmitted only for columns that ended up bound.
        diagnostics.RemoveAll(item => item.Code is "UnsupportedAttributes" ||
            (item.Code is "UnsupportedColumnOmitted" && selected.Contains(item.Detail)));
        return new PreparedFields(root, [.. bindings], [.. results], [.. diagnostics], [.. candidates], options);
    }

    /// <summary>
    /// Each action allows only its own parameters. "create" accepts a null name or one of 1 to 300
    /// characters after trimming, so a whitespace-only name fails. Its type must be null or one of
    /// the four import types.
    /// </summary>
    private static bool ValidDecision(VendorMigrationFieldDecision decision) => decision.Action switch
    {
        "omit" => decision.TargetFieldId is null && decision.Name is null && decision.FieldType is null,
        "map" => decision.TargetFieldId is > 0 && decision.Name is null && decision.FieldType is null,
        "create" => decision.TargetFieldId is null && decision.Name?.Trim() is null or { Length: > 0 and <= 300 } &&
            decision.FieldType is null or "text" or "integer" or "boolean" or "date",
        _ => false
    };

    private static string SourceHash(VendorMigrationCase source, VendorMigrationRelationship[] relationships,
        PreparedFields fields)
    {
        // Attributes are cleared before hashing, so raw values affect the hash only through
        // bindings: after normalization and only for imported fields.
        VendorMigrationCase empty = source with { Attributes = new Dictionary<string, string>() };
        var values = fields.Bindings.Where(binding => binding.Values.ContainsKey(source.ExternalId))
            .Select(binding => new
            {
                binding.Source,
                binding.Action,
                Name = binding.Action is "create" ? binding.Name : null,
                Existing = binding.Action is "map" ? binding.Existing?.UniqueID : null,
                binding.Type,
                Value = binding.Values[source.ExternalId]
            }).ToArray();
        // With nothing bound for this case the Values member is left out entirely, so the hash
        // does not depend on field decisions.
        if (values.Length is not 0)
            return Hash(new { Source = empty, Relationships = relationships, Values = values });
        return Hash(new { Source = empty, Relationships = relationships });
    }

    /// <summary>
    /// Types are tried in the order boolean, integer, date, then text. "1" and "0" are not booleans
    /// here, since bool.TryParse takes only true/false. An integer must equal its canonical form,
    /// so "007" or "+5" fall to text. All-blank input gives text.
    /// </summary>
    public static string SuggestFieldType(IEnumerable<string> values)
    {
        string[] present = values.Where(value => !string.IsNullOrWhiteSpace(value)).Select(value => value.Trim()).ToArray();
        if (present.Length is 0) return "text";
        if (present.All(value => bool.TryParse(value, out _))) return "boolean";
        if (present.All(value => TryInteger(value, out int number) &&
            number.ToString(CultureInfo.InvariantCulture) == value)) return "integer";
        if (present.All(value => TryDate(value, out _))) return "date";
        return "text";
    }

    /// <summary>
    /// Any other control type gives null, which keeps such fields out of the options and makes a
    /// map onto them fail.
    /// </summary>
    private static string? ImportType(AttributeStyleFieldType type) => type switch
    {
        AttributeStyleFieldType.TextBoxSingleLine or AttributeStyleFieldType.TextBoxMultiLine => "text",
        AttributeStyleFieldType.NumericIntegerUpDown => "integer",
        AttributeStyleFieldType.CheckBox => "boolean",
        AttributeStyleFieldType.DatePicker => "date",
        _ => null
    };

    /// <summary>
    /// Only a leading sign is allowed, with no whitespace, separators or decimals; values outside
    /// int range fail.
    /// </summary>
    private static bool TryInteger(string value, out int number) =>
        int.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number);

    /// <summary>
    /// Only exact yyyy-MM-dd is accepted, and 0001-01-01, equal to DateTime.MinValue, is rejected.
    /// </summary>
    private static bool TryDate(string value, out DateTime date) =>
        DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) &&
        date > DateTime.MinValue;

    /// <summary>
    /// The first value that does not fit returns false, leaving normalized partly filled;
    /// PrepareFields then discards it.
    /// </summary>
    private static bool TryNormalizeValues(Dictionary<string, string> values, string type, AttributeStyleField? field,
        out Dictionary<string, string> normalized)
    {
        normalized = new Dictionary<string, string>(StringComparer.Ordinal);
        AttributeStyleFieldTypeInfoNumericIntegerUpDown? range = field?.FieldInfo as AttributeStyleFieldTypeInfoNumericIntegerUpDown;
        foreach ((string id, string raw) in values)
        {
            string value = raw.Trim();
            // Text keeps the untrimmed raw value, and line breaks pass only for a new field or a
            // multi-line target. Integers must fall inside a numeric up-down target's range.
            // Booleans become "True" or "False", and dates are rewritten as yyyy-MM-dd.
            string? normalizedValue = type switch
            {
                "text" when field is null || field.FieldType is AttributeStyleFieldType.TextBoxMultiLine ||
                    (!raw.Contains('\r') && !raw.Contains('\n')) => raw,
                "integer" when TryInteger(value, out int number) &&
                    (range is null || number >= range.MinValue && number <= range.MaxValue) =>
                    number.ToString(CultureInfo.InvariantCulture),
                "boolean" when bool.TryParse(value, out bool boolean) => boolean.ToString(),
                "date" when TryDate(value, out DateTime date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                _ => null
            };
            if (normalizedValue is null) return false;
            normalized.Add(id, normalizedValue);
        }
        return true;
    }
}
