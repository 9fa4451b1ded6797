/*
 * Turns prepared vendor field bindings into attribute style fields and per-test-case attribute
 * values, and validates and stores one or more imported result runs. MaterializeFields returns a
 * map keyed by binding source, and WriteFields reads that map for each test case.
 * ValidateHistoricalRuns enforces limits on the historical runs. StoreResultImport then writes
 * either a single run or one run per historical execution. RequireHistoricalRunVisibility checks
 * that the user can view every historical run recorded in the receipt.
 */
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;

public static partial class VendorMigrationService
{
    private static Dictionary<string, AttributeStyleField> MaterializeFields(
        Project project, PreparedFields input, CancellationToken cancellationToken)
    {
        // Keys ignore case, so two bindings whose sources differ only in case make Add throw.
        var result = new Dictionary<string, AttributeStyleField>(StringComparer.OrdinalIgnoreCase);
        AttributeStyle? createdStyle = null;
        // Bindings without values get no field and no map entry; WriteFields never looks them up,
        // because its TryGetValue finds nothing for them.
        foreach (var binding in input.Bindings.Where(static binding => binding.Values.Count > 0))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var field = binding.Existing;
            if (field is null)
            {
                // The import style is created at most once per call and shared by every new field
                // whose binding has no style.
                var style = binding.Style ?? (createdStyle ??= CreateImportStyle(project, input));
                field = project.AttributeManager.CreateNewAttributeStyleField();
                field.AttributeStyle = style;
                field.Name = binding.Name;
                field.FieldType = binding.Type switch
                {
                    "integer" => AttributeStyleFieldType.NumericIntegerUpDown,
                    "boolean" => AttributeStyleFieldType.CheckBox,
                    "date" => AttributeStyleFieldType.DatePicker,
                    _ => AttributeStyleFieldType.TextBoxMultiLine
                };
                // Places the field after the highest position in its style, e.g. positions 3 and 7
                // give 8; with no fields DefaultIfEmpty yields 0, so the first gets 1.
                field.OrderPosition = ReadFields(project, style.ID).Select(static existing => existing.OrderPosition).DefaultIfEmpty().Max() + 1;
                field.Store();
                // The field is stored before its FieldInfo is checked. The range is then widened
                // to cover 0, BackgroundBatchSize and every value, e.g. values -5 and 12 give a
                // minimum of -5. int.Parse throws on text that is not an invariant-culture
                // integer.
                if (field.FieldInfo is AttributeStyleFieldTypeInfoNumericIntegerUpDown numeric)
                {
                    var numbers = binding.Values.Values.Select(static value => int.Parse(value, CultureInfo.InvariantCulture)).ToArray();
                    numeric.MinValue = Math.Min(0, numbers.Min());
                    numeric.MaxValue = Math.Max(BackgroundBatchSize, numbers.Max());
                    field.Store();
                }
            }
            result.Add(binding.Source, field);
        }
        return result;
    }

    private static AttributeStyle CreateImportStyle(Project project, PreparedFields input)
    {
        var style = project.AttributeManager.CreateNewAttributeStyle();
        style.Name = "Import " + input.Root.ID.ToString(CultureInfo.InvariantCulture);
        style.Store();
        // The new style is also set and stored as the root's default style for child elements.
        var root = input.Root;
        ((IAttributeAware)root).DefaultAttributeStyleForChildElements = style;
        ((IAttributeAware)root).StoreDefaultAttributeStyleForChildElements();
        return style;
    }

    private static void WriteFields(Project project, TestCase testCase, string externalId,
        PreparedFields input, IReadOnlyDictionary<string, AttributeStyleField> fields)
    {
        foreach (var binding in input.Bindings)
        {
            // Only test cases that have a value under this binding get an attribute.
            if (!binding.Values.TryGetValue(externalId, out var value)) continue;
            var attribute = project.AttributeManager.CreateNewAttribute();
            attribute.ObjectType = "TestCases";
            attribute.ObjectID = testCase.ID;
            attribute.AttributeStyleField = fields[binding.Source];
            attribute.Name = binding.Name;
            attribute.Value = value;
            attribute.Entail = false;
            attribute.Store();
        }
    }

    private static void ValidateHistoricalRuns(VendorMigrationResultImport import, IReadOnlySet<string> caseIds)
    {
        var runs = import.HistoricalRuns;
        if (runs is null) return;
        // A missing list is allowed, but an empty list or more than 200 runs is rejected.
        if (runs.Length is > 200 or 0) throw Error("InvalidVendorResultRun");
        var keys = new HashSet<string>(StringComparer.Ordinal);
        var results = 0;
        foreach (var run in runs)
        {
            // Each execution key must be 1 to 200 characters, contain no control characters and be
            // unique by ordinal comparison, and each run must have a results array.
            if (run?.ExecutionKey is not { Length: > 0 and <= 200 } key || key.Any(char.IsControl) || !keys.Add(key) || run.Results is not { } rows)
                throw Error("InvalidVendorResultRun");
            results += rows.Length;
            // The row count is summed across all runs, so the 2000 limit applies to the whole
            // import.
            if (results > 2000) throw Error("InvalidVendorResultRun");
            // Reuses the single-run validator on a copy that carries only this run's rows and no
            // historical runs.
            ValidateResultImportCases(import with { Results = rows, HistoricalRuns = null }, caseIds);
        }
    }

    private static VendorMigrationReceipt StoreResultImport(Project project, User user,
        ReleaseReviewTransaction transaction, VendorMigrationPackage package, VendorMigrationResultImport import,
        IReadOnlyDictionary<string, TestCase> targets, VendorMigrationReceipt receipt, CancellationToken token)
    {
        // Without historical runs, one run is stored with the import's own source and title, and
        // repeats are not allowed.
        if (import.HistoricalRuns is null)
            return receipt with
            {
                ImportedResultRunId = StoreImportedResultRun(project, user, transaction, import.PlanId,
                    import.EnvironmentId, import.Source, import.Title, import.Results, targets, token, false)
            };
        var imported = new List<VendorMigrationImportedRun>();
        foreach (var run in import.HistoricalRuns)
        {
            token.ThrowIfCancellationRequested();
            // The source hashes the package key together with the execution key, so each execution
            // gets its own source.
            var source = "jira-history:" + Hash(new { package.SourceKey, run.ExecutionKey });
            var suffix = " · " + run.ExecutionKey;
            // Truncates so title plus suffix fits 250 characters: key "EX-1" gives a 7-character
            // suffix, so a 300-character title is cut to 243.
            var title = import.Title[..Math.Min(import.Title.Length, 250 - suffix.Length)] + suffix;
            var runId = StoreImportedResultRun(project, user, transaction, import.PlanId, import.EnvironmentId,
                source, title, run.Results, targets, token, allowRepeated: true);
            imported.Add(new VendorMigrationImportedRun(run.ExecutionKey, runId));
        }
        // The last stored run is reported as the imported run, alongside the full list.
        return receipt with { ImportedResultRunId = imported[^1].TestRunId, ImportedHistoricalRuns = imported.ToArray() };
    }

    private static void RequireHistoricalRunVisibility(Project project, User user, VendorMigrationReceipt receipt)
    {
        if (receipt.ImportedHistoricalRuns is not { Length: > 0 } runs) return;
        var tree = new TestRunTreeController(project, user);
        // A run that no longer exists or that the user cannot view fails the whole check with
        // Forbidden.
        if (runs.Any(item => project.TestRunManager.GetTestRunByID(item.TestRunId) is not { } run
                             || !tree.CanViewTestRun(run))) throw Error("Forbidden");
    }
}
