/*
 * Computes keyed fingerprints of the editable state of a test unit or test case. Create builds an
 * anonymous snapshot of that state (IDs, settings, attribute fingerprints, variants, quick rows,
 * tracker and external tool settings), serializes it to JSON and signs it with HMAC-SHA256 under a
 * per-process random key. Collections are sorted before serialization, so the same data gives the
 * same hex string. LastModified separately picks the most recently changed object among an item,
 * its own attributes and, for cases, its variants and their quick rows.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using System.Security.Cryptography;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

internal static class TestLibraryEditFingerprint
{
    /// <summary>
    /// Generated once per process, so a fingerprint made before a restart never matches one made
    /// after it.
    /// </summary>
    private static readonly byte[] TokenKey = RandomNumberGenerator.GetBytes(32);

    private static readonly TestLibraryAttributeService Attributes = new();

    /// <summary>
    /// Throws ArgumentException for anything other than a TestUnit or TestCase; a change to any
    /// snapshot field yields a different string.
    /// </summary>
    public static string Create(DBObjectBase item)
    {
        object state = item switch
        {
            TestUnit unit => UnitState(unit),
            TestCase testCase => CaseState(testCase),
            _ => throw new ArgumentException("Unsupported library edit target.", nameof(item))
        };
        return Sign(state);
    }

    internal static string Sign<T>(T state)
    {
        // System.Text.Json writes the anonymous snapshot's properties in declaration order, so
        // reordering members in UnitState, CaseState or VariantState changes every fingerprint.
        return Convert.ToHexString(HMACSHA256.HashData(TokenKey, JsonSerializer.SerializeToUtf8Bytes(state)));
    }
    /// <summary>
    /// Returns the entity's own precomputed basics fingerprint rather than a signed snapshot;
    /// Create embeds this same value in its state.
    /// </summary>
    public static string Basics(DBObjectBase item)
    {
        return item switch
        {
            TestUnit unit => unit.BasicsEditFingerprint,
            TestCase testCase => testCase.BasicsEditFingerprint,
            _ => throw new ArgumentException("Unsupported library edit target.", nameof(item))
        };
    }

    public static DBObjectBase LastModified(DBObjectBase item)
    {
        // Prepend keeps the item itself as a candidate; for a unit without attributes of its own,
        // it is the only candidate and is returned.
        var candidates = DirectAttributes(item).Prepend(item);
        if (item is TestCase testCase)
        {
            // For a case, each variant, its own attributes and its quick rows also compete; for
            // example, a quick row edited after the case itself is returned instead of the case.
            candidates = candidates.Concat(testCase.Variants.SelectMany(variant =>
                DirectAttributes(variant).Prepend(variant).Concat(variant.QuickRows)));
        }
        return candidates.MaxBy(candidate => candidate.DateModified) ?? item;
    }
    private static IEnumerable<DBObjectBase> DirectAttributes(DBObjectBase item)
    {
        // Keeps only attributes stored on this exact object (matching ID and table name) and drops
        // inherited ones from the cumulated set; items that are not attribute-aware yield none.
        return item is Runtime.Code.BusinessLogic.Attributes.IAttributeAware attributeAware
            ? attributeAware.CumulatedEffectiveAttributes.Cast<Runtime.Code.BusinessLogic.Attributes.Attribute>()
                .Where(attribute => attribute.ObjectID == item.ID && attribute.ObjectType == item.TableName)
            : [];
    }
    private static object UnitState(TestUnit unit)
    {
        return new
        {
            unit.ID,
            Basics = unit.BasicsEditFingerprint,
            unit.IsArchive,
            DefaultVariantPresetID = unit.DefaultTestVariantPreset?.ID,
            unit.EntailDefaultTestVariantPreset,
            DefaultQuickStyleID = unit.DefaultQuickStyleForNewTestCases?.ID,
            DefaultAttributeStyleID = unit.DefaultAttributeStyleForChildElements?.ID,
            Attributes = AttributeState("unit", unit, null),
            Tracker = TrackerState(unit)
        };
    }

    private static object CaseState(TestCase item)
    {
        return new
        {
            item.ID,
            Basics = item.BasicsEditFingerprint,
            item.ReviewUserGroupID,
            item.ReviewState,
            item.ReviewMostRecentComment,
            Tags = item.Tags.GetUserReadable(),
            Attributes = AttributeState("case", item, item),
            Variants = item.Variants.OrderBy(variant => variant.OrderPosition).ThenBy(variant => variant.ID)
                .Select(variant => VariantState(variant, item)).ToArray(),
            ExternalTool = ExternalToolState(item),
            Tracker = TrackerState(item)
        };
    }

    private static object VariantState(TestCaseVariant variant, TestCase item)
    {
        return new
        {
            variant.ID,
            variant.DateModified,
            variant.IsPrimary,
            variant.OrderPosition,
            TestVariantValueIDs = variant.TestVariantValues.OrderBy(value => value.ID).Select(value => value.ID).ToArray(),
            variant.PrerequisitesDescriptionRaw,
            variant.TestStepsDescriptionRaw,
            variant.ExpectedResultsDescriptionRaw,
            variant.HasManagedTestSteps,
            variant.HasManagedExpectedResults,
            Attributes = AttributeState("case-variant", variant, item),
            QuickRows = variant.QuickRows.OrderBy(row => row.OrderPosition).ThenBy(row => row.ID).Select(row => new
            {
                row.ID,
                row.OrderPosition,
                Cells = row.Cells.OrderBy(cell => cell.QuickStyleFieldID).Select(cell => new
                {
                    cell.QuickStyleFieldID,
                    cell.ValueRaw
                }).ToArray()
            }).ToArray()
        };
    }

    private static string AttributeState(string kind, Runtime.Code.BusinessLogic.Attributes.IAttributeAware item, TestCase? testCase)
    {
        // Reuses the attribute service's own fingerprint for this target, with the two string
        // arguments passed as empty.
        return TestLibraryEditFingerprint.Attributes.Fingerprint(new TestLibraryAttributeTarget(kind, item, string.Empty, string.Empty, testCase));
    }

    private static object TrackerState(IDynamicSettingsProvider settings)
    {
        return new
        {
            ProjectId = SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary.TestLibraryBugTrackerSettingsHelper.ReadDirectProjectId(settings),
            Advanced = SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary.TestLibraryBugTrackerSettingsHelper.ReadDirectAdvancedSettings(settings).OrderBy(setting => setting.Key, StringComparer.Ordinal).ToArray()
        };
    }
    private static object? ExternalToolState(TestCase item)
    {
        // Quick cases and projects with external tool calling disabled contribute null, so in
        // those cases a stored call does not affect the fingerprint.
        if (item.IsQuick || !item.Project.Settings.EnableExternalToolCallingDuringTestRuns)
        {
            return null;
        }
        var call = new Runtime.Code.BusinessLogic.ExternalTools.ExternalToolCallManager(item.Project).GetExternalToolCallByTestCase(item);
        return call == null ? null : new { call.CannedExternalToolCallID, call.StartupCode, call.ScriptIsCancellable, call.KillExternalProgramOnCancel };
    }
}
