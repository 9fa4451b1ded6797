/*
 * Resolves an attributable item from a kind string and an id, checks whether the user may edit it,
 * and reads or writes its attributes. The item can be a test unit, test case, test case variant,
 * planned test case variant, or requirement folder, document or chapter. ResolveTarget yields a
 * TestLibraryAttributeTarget, which every later call takes. From it, CreateContext builds the
 * editor payload and Fingerprint hashes the current attribute and style state. Writes go in two
 * phases: a Validate method checks all input and returns a plan without storing anything, and the
 * Apply or Update method re-runs that validation and stores the plan inside a version change
 * scope. The access mode (Ai or Interface) decides whether password fields are visible and whether
 * risky URL schemes are rejected.
 */
using System.Security.Cryptography;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using Attribute = SybeNix.Runtime.Code.BusinessLogic.Attributes.Attribute;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Has no instance state; each public method receives the project and user explicitly, so one
/// instance can serve any project.
/// </summary>
public sealed class TestLibraryAttributeService
{
    /// <summary>
    /// Sent to clients through CreateContext and enforced in ValidatePromotedValues, where more
    /// inputs than this fail with TooManyItems.
    /// </summary>
    public const int MaximumPromotedFieldCount = 100;
    /// <summary>
    /// Checked separately against the input list and against the deleted id list, so one request
    /// can carry 100 edits plus 100 deletions.
    /// </summary>
    public const int MaximumObjectAttributeCount = 100;
    /// <summary>
    /// Applies to the trimmed object attribute name and to the normalized category name.
    /// </summary>
    public const int MaximumNameLength = 500;
    /// <summary>
    /// Applies to the trimmed object attribute value and to the raw promoted value before any
    /// normalization.
    /// </summary>
    public const int MaximumValueLength = 100000;

    /// <summary>
    /// Static, so every instance of this service shares the same permission helpers.
    /// </summary>
    private static readonly TestLibraryBasicsService BasicsService = new TestLibraryBasicsService();
    private static readonly RequirementStructureService RequirementStructure = new RequirementStructureService();

    /// <summary>
    /// Test library kinds match case-insensitively. Requirement kinds are handled by
    /// ResolveRequirementTarget. Returns null for a non-positive id, an unknown kind or a missing
    /// item. The last constructor argument is the owning test case: it is set for "case" and
    /// "case-variant" only, and CanEdit relies on it for variants.
    /// </summary>
    public TestLibraryAttributeTarget ResolveTarget(Runtime.Code.BusinessLogic.Projects.Project project, string itemKind, int itemId)
    {
        // Rejects ids such as 0 or -1 before any manager lookup.
        if (itemId <= 0) return null;
        if (string.Equals(itemKind, "unit", StringComparison.OrdinalIgnoreCase))
        {
            TestUnit unit = project.TestUnitManager.GetTestUnitByID(itemId);
            return unit == null ? null : new TestLibraryAttributeTarget("unit", unit, unit.Title ?? string.Empty, $"/project/test-library/unit/{unit.ID}", null);
        }
        if (string.Equals(itemKind, "case", StringComparison.OrdinalIgnoreCase))
        {
            TestCase testCase = project.TestCaseManager.GetTestCaseByID(itemId);
            // A test case is its own owning test case, so it is passed twice.
            return testCase == null ? null : new TestLibraryAttributeTarget("case", testCase, testCase.Title ?? string.Empty, $"/project/test-library/case/{testCase.ID}", testCase);
        }
        if (string.Equals(itemKind, "case-variant", StringComparison.OrdinalIgnoreCase))
        {
            TestCaseVariant variant = project.TestCaseManager.GetTestCaseVariantByID(itemId);
            // A variant without a parent case cannot be targeted, because the title fallback and
            // the URL both need the parent.
            if (variant?.TestCase == null) return null;
            // The title prefers the variant's TitleIntelligent; a blank one falls back to the
            // parent case title, and a missing parent title gives an empty string.
            return new TestLibraryAttributeTarget("case-variant", variant, string.IsNullOrWhiteSpace(variant.TitleIntelligent) ? variant.TestCase.Title ?? string.Empty : variant.TitleIntelligent, $"/project/test-library/case/{variant.TestCase.ID}?variantId={variant.ID}", variant.TestCase);
        }
        if (string.Equals(itemKind, "planned-case-variant", StringComparison.OrdinalIgnoreCase))
        {
            PlannedTestCaseVariant variant = project.TestRunManager.GetPlannedTestCaseVariantByID(itemId);
            if (variant?.PlannedTestCase == null) return null;
            // Same title fallback as for test case variants, here to the planned test case.
            string title = string.IsNullOrWhiteSpace(variant.TitleIntelligent) ? variant.PlannedTestCase.Title ?? string.Empty : variant.TitleIntelligent;
            return new TestLibraryAttributeTarget(
                "planned-case-variant",
                variant,
                title,
                $"/project/performed-tests?focusKind=planned-variant&focusId={variant.ID}",
                null);
        }
        // Any kind not matched above, including wrong-case requirement kinds, ends up here and
        // yields null unless it matches a requirement kind exactly.
        return ResolveRequirementTarget(project, itemKind, itemId);
    }

    /// <summary>
    /// Dispatches on the runtime type of the item rather than on target.Kind. A variant is editable
    /// only when the project uses test variants and the user may update the owning test case. A
    /// planned variant needs both view and edit rights on its planned test case. Any other item
    /// type is never editable.
    /// </summary>
    public bool CanEdit(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestLibraryAttributeTarget target)
    {
        return target.Item switch
        {
            TestUnit unit => BasicsService.CanUpdate(project, user, unit),
            TestCase testCase => BasicsService.CanUpdate(project, user, testCase),
            TestCaseVariant => project.Settings.UseTestVariants && target.TestCase != null && BasicsService.CanUpdate(project, user, target.TestCase),
            PlannedTestCaseVariant variant => variant.PlannedTestCase != null
                                              && new PlannedTestCaseTreeController(project, user)
                                                  .CanViewPlannedTestCase(variant.PlannedTestCase)
                                              && new PlannedTestCaseUserActionsController(project, user)
                                                  .CanEditPlannedTestCase(variant.PlannedTestCase),
            ReqFolder or ReqDocument or ReqChapter => CanEditRequirement(project, user, target.Item),
            _ => false
        };
    }

    /// <summary>
    /// True only when the user may edit and at least one promoted field survives the Ai-mode
    /// filter, so a style whose promoted fields are all passwords counts as having none.
    /// </summary>
    public bool CanUsePromotedAttributes(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestLibraryAttributeTarget target)
        => CanEdit(project, user, target)
           && GetPromotedFields(target, TestLibraryAttributeAccessMode.Ai).Count > 0;

    /// <summary>
    /// Needs both edit permission and the kind and project settings checked by
    /// ObjectAttributesEnabled.
    /// </summary>
    public bool CanUseObjectAttributes(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestLibraryAttributeTarget target)
        => CanEdit(project, user, target) && ObjectAttributesEnabled(project, target);

    /// <summary>
    /// Variant and planned-variant kinds never get object attributes. Unit, case and requirement
    /// kinds get them only when the project enables both attributes and attribute tabs.
    /// </summary>
    private static bool ObjectAttributesEnabled(Runtime.Code.BusinessLogic.Projects.Project project, TestLibraryAttributeTarget target)
    {
        return (target.Kind is "unit" or "case"
                || TestLibraryAttributeKinds.IsRequirement(target.Kind))
               && project.Settings.SettingsAttributeStyles.AttributesEnabled
               && project.Settings.SettingsAttributeStyles.AttributeTabsEnabled;
    }

    /// <summary>
    /// Returns null when the user may not edit. Promoted fields and object attributes are both
    /// built in Ai mode, so password-backed values never reach the context. The object attribute
    /// and available field lists stay empty when object attributes are off, while promoted fields
    /// are still listed.
    /// </summary>
    public TestLibraryAttributeContext CreateContext(Runtime.Code.BusinessLogic.Projects.Project project, User user, TestLibraryAttributeTarget target)
    {
        if (!CanEdit(project, user, target)) return null;

        TestLibraryPromotedFieldContext[] promoted = GetPromotedFields(target, TestLibraryAttributeAccessMode.Ai)
            .Select(field => CreatePromotedFieldContext(project, target.Item, field)).ToArray();
        // Computed once and reused for both the attribute list and the available field list.
        bool objectAttributes = CanUseObjectAttributes(project, user, target);
        // Inherited attributes are included. The order is category, then name (culture-aware,
        // case-insensitive), then ID, which keeps equal names in a stable order.
        TestLibraryObjectAttributeContext[] objects = objectAttributes
            ? target.Item.CumulatedEffectiveAttributes.Cast<Attribute>()
                .Where(attribute => IsAttributeAllowed(project, attribute, TestLibraryAttributeAccessMode.Ai))
                .OrderBy(attribute => attribute.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(attribute => attribute.Name, StringComparer.CurrentCultureIgnoreCase)
                .ThenBy(attribute => attribute.ID)
                .Select(attribute => CreateObjectAttributeContext(target.Item, attribute))
                .ToArray()
            : Array.Empty<TestLibraryObjectAttributeContext>();
        TestLibraryAvailableAttributeFieldContext[] available = objectAttributes
            ? CreateAvailableObjectFields(target)
            : Array.Empty<TestLibraryAvailableAttributeFieldContext>();
        // The limits are included so a client can enforce the same caps before submitting.
        return new TestLibraryAttributeContext(
            new TestLibraryAttributeTargetContext(target.Kind, target.Item.ID, target.Title, target.Url),
            promoted,
            objects,
            available,
            objectAttributes,
            MaximumPromotedFieldCount,
            MaximumObjectAttributeCount);
    }

    /// <summary>
    /// Uses the style that applies to this item, which may be null.
    /// </summary>
    internal static IReadOnlyList<AttributeStyleField> GetPromotedFields(
        TestLibraryAttributeTarget target,
        TestLibraryAttributeAccessMode accessMode)
        => GetPromotedFields(target.Item.EffectiveDefaultAttributeStyleForThisElement, accessMode);

    /// <summary>
    /// A null style gives an empty list. Otherwise the style's promoted fields are kept only if
    /// IsPromotedFieldEditable accepts them for the given mode.
    /// </summary>
    internal static IReadOnlyList<AttributeStyleField> GetPromotedFields(
        AttributeStyle style,
        TestLibraryAttributeAccessMode accessMode)
        => style?.PromotedFields.Cast<AttributeStyleField>()
               .Where(field => IsPromotedFieldEditable(field, accessMode)).ToArray()
           ?? Array.Empty<AttributeStyleField>();

    /// <summary>
    /// Always uses Ai mode. The target may be null, in which case every value is empty and no
    /// provenance metadata is attached.
    /// </summary>
    internal static IReadOnlyList<TestLibraryPromotedFieldContext> CreatePromotedFieldContexts(
        Runtime.Code.BusinessLogic.Projects.Project project,
        IAttributeAware target,
        AttributeStyle style)
        => GetPromotedFields(style, TestLibraryAttributeAccessMode.Ai)
            .Select(field => CreatePromotedFieldContext(project, target, field)).ToArray();

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, the listed types are editable in every mode.
    /// Password is the one extra type, and only in Interface mode. Any type not listed is never
    /// editable here.
    /// </summary>
    internal static bool IsPromotedFieldEditable(
        AttributeStyleField field,
        TestLibraryAttributeAccessMode accessMode)
        => field.FieldType is AttributeStyleFieldType.SingleLine
                              or AttributeStyleFieldType.MultiLine
                              or AttributeStyleFieldType.Date
                              or AttributeStyleFieldType.Bool
                              or AttributeStyleFieldType.DropDown
                              or AttributeStyleFieldType.Numeric
                              or AttributeStyleFieldType.Traffic
                              or AttributeStyleFieldType.URL
                              or AttributeStyleFieldType.MultiSelect
           || accessMode == TestLibraryAttributeAccessMode.Interface
              && field.FieldType == AttributeStyleFieldType.Password;

    /// <summary>
    /// An attribute with no style field (id 0 or less) passes, and in Interface mode every
    /// attribute passes. Otherwise the style field must exist and must not be a password field, so
    /// an attribute whose field cannot be found is refused.
    /// </summary>
    internal static bool IsAttributeAllowed(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Attribute attribute,
        TestLibraryAttributeAccessMode accessMode)
    {
        if (attribute.AttributeStyleFieldID <= 0 || accessMode == TestLibraryAttributeAccessMode.Interface) return true;
        AttributeStyleField field = project.AttributeManager.GetAttributeStyleFieldByID((int)attribute.AttributeStyleFieldID);
        return field != null && field.FieldType != AttributeStyleFieldType.Password;
    }

    /// <summary>
    /// Builds the client description of one promoted field and its current value; the value is
    /// empty when the item has no attribute for the field. Single-select drop-down items are
    /// expanded through ExpandTinyPlaceholders, the same way NormalizeDropDown compares them.
    /// Multi-select items are passed as stored, matching NormalizeMultiSelect.
    /// </summary>
    private static TestLibraryPromotedFieldContext CreatePromotedFieldContext(
        Runtime.Code.BusinessLogic.Projects.Project project,
        IAttributeAware target,
        AttributeStyleField field)
    {
        Attribute attribute = target?.GetAttribute(field);
        string[] dropDownItems = field.FieldInfo switch
        {
            AttributeStyleFieldTypeInfoDropDownList dropDown => dropDown.DropDownItems
                .Select(item => project.Settings.ExpandTinyPlaceholders(item) ?? string.Empty).ToArray(),
            AttributeStyleFieldTypeInfoMultiSelectDropDownList multiSelect => multiSelect.DropDownItems,
            _ => Array.Empty<string>()
        };
        // The as-cast gives null for any other field info, so the minimum and maximum stay null
        // for fields without integer bounds.
        AttributeStyleFieldTypeInfoNumericIntegerUpDown numeric = field.FieldInfo as AttributeStyleFieldTypeInfoNumericIntegerUpDown;
        return new TestLibraryPromotedFieldContext(
            Id: field.ID,
            Label: AttributeStyleFieldTypeInfoBase.CheckRemoveColon(field.FieldInfo.PromotionTextLabelIntelli),
            FieldType: field.FieldType.DeclaredName(),
            Value: attribute?.Value ?? string.Empty,
            IsRequired: field.FieldInfo.IsRequired,
            NumericMinValue: numeric?.MinValue,
            NumericMaxValue: numeric?.MaxValue,
            DropDownItems: dropDownItems,
            DropDownTextEnterable: field.FieldInfo is AttributeStyleFieldTypeInfoDropDownList { TextEnterable: true })
        {
            // Provenance is only attached when there is a target to describe it against.
            Metadata = target == null ? null : AttributeProvenance.Create(target, attribute, field)
        };
    }

    /// <summary>
    /// IsDirect tells the client whether the attribute is stored on this item or inherited. Editing
    /// an inherited one later produces an Overridden copy in ApplyObjectAttributes.
    /// </summary>
    private static TestLibraryObjectAttributeContext CreateObjectAttributeContext(IAttributeAware target, Attribute attribute)
        => new(
            Id: attribute.ID,
            AttributeStyleFieldId: (int)attribute.AttributeStyleFieldID,
            CategoryName: attribute.UICategoryName,
            Name: attribute.Name ?? string.Empty,
            Value: attribute.Value ?? string.Empty,
            Entail: attribute.Entail,
            IsDirect: IsDirect(target, attribute))
        {
            Metadata = AttributeProvenance.Create(target, attribute, null)
        };

    /// <summary>
    /// Lists the style fields a user may add as new object attributes. Password fields are dropped
    /// in every mode here. The detail view helper decides the rest, told whether this kind keeps
    /// promoted fields separate. A style that is missing or has no fields gives an empty array.
    /// </summary>
    private static TestLibraryAvailableAttributeFieldContext[] CreateAvailableObjectFields(TestLibraryAttributeTarget target)
    {
        var style = target.Item.EffectiveDefaultAttributeStyleForThisElement;
        var fields = style?.Fields;
        if (fields == null || fields.Count <= 0) return Array.Empty<TestLibraryAvailableAttributeFieldContext>();

        bool formSupportsPromoted = UsesSeparatePromotedFields(target);
        return fields.Cast<AttributeStyleField>()
            .Where(field => field.FieldType != AttributeStyleFieldType.Password)
            .Where(field => TestLibraryDetailViewModelHelper.IsObjectAttributeStyleFieldAvailable(target.Item, field, formSupportsPromoted))
            .Select(field => new TestLibraryAvailableAttributeFieldContext(
                field.ID,
                field.Name ?? string.Empty,
                AttributeStyleFieldTypeInfoBase.CheckRemoveColon(field.FieldInfo.PromotionTextLabelIntelli),
                field.FieldInfo.DefaultValueExpanded ?? string.Empty,
                field.FieldInfo.AllowMultipleInstances))
            .ToArray();
    }

    /// <summary>
    /// An attribute is direct only when both its ObjectID and ObjectType, compared ordinally, equal
    /// the item's. A null attribute is never direct.
    /// </summary>
    internal static bool IsDirect(IAttributeAware target, Attribute attribute)
        => attribute != null && attribute.ObjectID == target.ID && string.Equals(attribute.ObjectType, target.Type, StringComparison.Ordinal);

    /// <summary>
    /// Returns an uppercase hex SHA-256 over kind, id, type, the style fingerprint and one hash per
    /// effective attribute. Attributes are sorted by object type, object id and id, so enumeration
    /// order does not change the result. A change to any attribute value, entail flag or style
    /// field setting gives a different string.
    /// </summary>
    public string Fingerprint(TestLibraryAttributeTarget target)
    {
        // Ids are formatted with InvariantCulture so the fingerprint does not depend on the server
        // culture.
        var parts = new List<string> { target.Kind, target.Item.ID.ToString(System.Globalization.CultureInfo.InvariantCulture), target.Item.Type ?? string.Empty, FingerprintStyle(target.Item.EffectiveDefaultAttributeStyleForThisElement) };
        parts.AddRange(target.Item.CumulatedEffectiveAttributes.Cast<Attribute>()
            .OrderBy(attribute => attribute.ObjectType, StringComparer.Ordinal)
            .ThenBy(attribute => attribute.ObjectID)
            .ThenBy(attribute => attribute.ID)
            .Select(FingerprintAttribute));
        return Hash(parts.ToArray());
    }

    /// <summary>
    /// A null or empty style contributes an empty string. Otherwise the style id is followed by one
    /// hash per field, sorted by field id. Each field hash covers type, name, required, promoted
    /// and multi-instance flags and the expanded default value.
    /// </summary>
    private static string FingerprintStyle(AttributeStyle style)
    {
        if (DBObjectBase.IsNullOrEmpty(style)) return string.Empty;
        var parts = new List<string> { style.ID.ToString(System.Globalization.CultureInfo.InvariantCulture) };
        parts.AddRange(style.Fields.Cast<AttributeStyleField>()
            .OrderBy(field => field.ID)
            .Select(field => Hash(
                field.ID.ToString(System.Globalization.CultureInfo.InvariantCulture),
                field.FieldType.ToString(),
                field.Name ?? string.Empty,
                field.FieldInfo.IsRequired.ToString(System.Globalization.CultureInfo.InvariantCulture),
                field.FieldInfo.IsPromoted.ToString(System.Globalization.CultureInfo.InvariantCulture),
                field.FieldInfo.AllowMultipleInstances.ToString(System.Globalization.CultureInfo.InvariantCulture),
                field.FieldInfo.DefaultValueExpanded ?? string.Empty)));
        return Hash(parts.ToArray());
    }

    /// <summary>
    /// Covers every property that ValidateObjectAttribute and ApplyObjectAttributes can read or
    /// write, together with the identity of the owner.
    /// </summary>
    private static string FingerprintAttribute(Attribute attribute)
        => Hash(
            attribute.ID.ToString(System.Globalization.CultureInfo.InvariantCulture),
            attribute.ObjectID.ToString(System.Globalization.CultureInfo.InvariantCulture),
            attribute.ObjectType ?? string.Empty,
            attribute.AttributeStyleFieldID.ToString(System.Globalization.CultureInfo.InvariantCulture),
            attribute.UICategoryName,
            attribute.Name ?? string.Empty,
            attribute.Value ?? string.Empty,
            attribute.Entail.ToString(System.Globalization.CultureInfo.InvariantCulture));

    /// <summary>
    /// Values are joined with the unit separator character 0x1F, so ("ab","c") and ("a","bc") hash
    /// differently unless a value itself contains that character. Each call creates and disposes
    /// its own SHA256 instance and returns 64 hex characters.
    /// </summary>
    private static string Hash(params string[] values)
    {
        using var sha = SHA256.Create();
        var joined = string.Join('\x1f', values);
        return Convert.ToHexString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(joined)));
    }

    /// <summary>
    /// Checks run in a fixed order: permission, feature switch, counts, duplicate ids,
    /// update/delete overlap, deletions, then each input. The first failure is returned and nothing
    /// is stored. On success the plan holds one change per input, in input order, plus the
    /// attributes to delete.
    /// </summary>
    public TestLibraryObjectAttributePlan ValidateObjectAttributes(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        TestLibraryAttributeTarget target,
        IReadOnlyList<TestLibraryObjectAttributeInput> attributes,
        IReadOnlyCollection<int> deletedAttributeIds,
        TestLibraryAttributeAccessMode accessMode)
    {
        if (!CanEdit(project, user, target)) return TestLibraryObjectAttributePlan.Failed(TestLibraryAttributeCode.Denied, "");
        if (!ObjectAttributesEnabled(project, target))
            return TestLibraryObjectAttributePlan.Failed(TestLibraryAttributeCode.ObjectAttributesDisabled, WebUiRes.UiObjectAttributesAreDisabled_Manual);

        // A null input list is treated as empty rather than failing.
        attributes ??= Array.Empty<TestLibraryObjectAttributeInput>();
        // Non-positive deletion ids are dropped silently, for example [0, 5, -1] becomes [5].
        int[] deletedIds = (deletedAttributeIds ?? Array.Empty<int>()).Where(id => id > 0).ToArray();
        if (attributes.Count > MaximumObjectAttributeCount || deletedIds.Length > MaximumObjectAttributeCount)
            return TestLibraryObjectAttributePlan.Failed(TestLibraryAttributeCode.TooManyItems, WebUiRes.UiTooManyObjectAttributes_AI);
        // Only positive input ids must be unique, so any number of new entries with id 0 may
        // appear. For ids [3, 3, 0], the distinct positive count is 1 against a count of 2, which
        // gives DuplicateId.
        if (attributes.Select(item => item.Id).Where(id => id > 0).Distinct().Count() != attributes.Count(item => item.Id > 0)
            || deletedIds.Distinct().Count() != deletedIds.Length)
            return TestLibraryObjectAttributePlan.Failed(TestLibraryAttributeCode.DuplicateId, WebUiRes.UiDuplicateObjectAttribute_AI);
        // The same attribute cannot be both updated and deleted in one request.
        if (attributes.Any(item => item.Id > 0 && deletedIds.Contains(item.Id)))
            return TestLibraryObjectAttributePlan.Failed(TestLibraryAttributeCode.InvalidValue, WebUiRes.UiObjectAttributeWasNotFound_Manual);

        // Holds direct and inherited attributes keyed by ID; deletions and each input are resolved
        // against this map.
        var effective = target.Item.CumulatedEffectiveAttributes.Cast<Attribute>().ToDictionary(item => item.ID);
        var deletions = new List<Attribute>();
        // Only attributes stored directly on this item, and allowed in this mode, can be deleted;
        // naming an inherited one fails with AttributeNotFound.
        foreach (int id in deletedIds)
        {
            if (!effective.TryGetValue(id, out Attribute attribute) || !IsDirect(target.Item, attribute) || !IsAttributeAllowed(project, attribute, accessMode))
                return TestLibraryObjectAttributePlan.Failed(TestLibraryAttributeCode.AttributeNotFound, WebUiRes.UiObjectAttributeWasNotFound_Manual);
            deletions.Add(attribute);
        }

        // Holds the style field ids of attributes that remain after the deletions, inherited ones
        // included. ValidateObjectAttribute adds to this set, so two new inputs for the same
        // single-instance field in one request fail on the second. Deleting an attribute frees its
        // field for a new input in the same request.
        var usedSingleFields = effective.Values
            .Where(attribute => !deletedIds.Contains(attribute.ID) && attribute.AttributeStyleFieldID > 0)
            .Select(attribute => (int)attribute.AttributeStyleFieldID)
            .ToHashSet();
        var changes = new List<TestLibraryObjectAttributeChange>(attributes.Count);
        // Inputs are checked in order, and the first failing input aborts the whole plan.
        foreach (TestLibraryObjectAttributeInput input in attributes)
        {
            TestLibraryObjectAttributeValidation result = ValidateObjectAttribute(project, target, effective, usedSingleFields, input, accessMode);
            if (!result.IsSuccess)
                return TestLibraryObjectAttributePlan.Failed(result.Code, result.Message);
            changes.Add(result.Change);
        }
        return TestLibraryObjectAttributePlan.Succeeded(changes, deletions);
    }

    /// <summary>
    /// Re-runs ValidateObjectAttributes, so callers cannot apply a plan that was built earlier. On
    /// failure all counts are zero. Writes happen inside a version change scope started for the
    /// item.
    /// </summary>
    public TestLibraryObjectAttributeResult ApplyObjectAttributes(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        TestLibraryAttributeTarget target,
        IReadOnlyList<TestLibraryObjectAttributeInput> attributes,
        IReadOnlyCollection<int> deletedAttributeIds,
        TestLibraryAttributeAccessMode accessMode)
    {
        TestLibraryObjectAttributePlan plan = ValidateObjectAttributes(project, user, target, attributes, deletedAttributeIds, accessMode);
        if (!plan.IsSuccess)
            return new TestLibraryObjectAttributeResult(plan.Code, plan.Message, 0, 0, 0, 0);

        using TestCaseVersionChangeScope scope = TestLibraryVersionChange.Begin(target.Item, user);
        // Deletions run before any write, matching the validation that treated their style fields
        // as already free.
        foreach (Attribute attribute in plan.Deletions) attribute.Delete();
        // Unchanged entries are skipped, so an input equal to the stored content causes no store.
        foreach (TestLibraryObjectAttributeChange change in plan.Changes.Where(change => change.Kind != TestLibraryObjectAttributeChangeKind.Unchanged))
        {
            Attribute attribute = change.Existing;
            // A new attribute starts from the manager; the style field is set only when the input
            // named one, otherwise it is a free attribute.
            if (attribute == null)
            {
                attribute = project.AttributeManager.CreateNewAttribute();
                if (change.StyleField != null) attribute.AttributeStyleField = change.StyleField;
            }
            else if (!IsDirect(target.Item, attribute))
            {
                attribute = (Attribute)attribute.Clone();
                attribute.ResetID();
                attribute.ResetUniqueID();
            }
            // Every written attribute is attached to the target item, whether new, direct or
            // cloned.
            attribute.Parent = target.Item;
            attribute.UICategoryName = change.CategoryName;
            attribute.Name = change.Name;
            attribute.Value = change.Value;
            attribute.Entail = change.Entail;
            attribute.Store();
        }
        // The scope may be null. Complete is reached only when every delete and store ran without
        // an exception.
        scope?.Complete();
        // The counts come from the plan. Unchanged entries are not counted, and deletions are
        // counted once each.
        return new TestLibraryObjectAttributeResult(
            TestLibraryAttributeCode.Succeeded,
            string.Empty,
            plan.Changes.Count(change => change.Kind == TestLibraryObjectAttributeChangeKind.Added),
            plan.Changes.Count(change => change.Kind == TestLibraryObjectAttributeChangeKind.Updated),
            plan.Changes.Count(change => change.Kind == TestLibraryObjectAttributeChangeKind.Overridden),
            plan.Deletions.Count);
    }

    /// <summary>
    /// Name and value are trimmed and the category is normalized before the length checks. A
    /// positive id edits an existing effective attribute, whose name may not change. A positive
    /// style field id adds a field-backed attribute. Otherwise a free attribute is added. For
    /// example, a new value on an inherited attribute gives Overridden, and the same trimmed value,
    /// category and entail gives Unchanged.
    /// </summary>
    private static TestLibraryObjectAttributeValidation ValidateObjectAttribute(
        Runtime.Code.BusinessLogic.Projects.Project project,
        TestLibraryAttributeTarget target,
        IReadOnlyDictionary<int, Attribute> effective,
        ISet<int> usedSingleFields,
        TestLibraryObjectAttributeInput input,
        TestLibraryAttributeAccessMode accessMode)
    {
        string name = input.Name?.Trim() ?? string.Empty;
        string category = NormalizeCategory(input.CategoryName);
        string value = input.Value?.Trim() ?? string.Empty;
        if (string.IsNullOrWhiteSpace(name)) return Failed(WebUiRes.UiTheNameIsRequired_727D7228);
        // Name and category share one limit while the value has its own, and all three report
        // ValueTooLong.
        if (name.Length > MaximumNameLength || category.Length > MaximumNameLength || value.Length > MaximumValueLength)
            return Failed(WebUiRes.UiTheAttributeValueIsTooLong_AI, TestLibraryAttributeCode.ValueTooLong);

        Attribute existing = null;
        AttributeStyleField field = null;
        if (input.Id > 0)
        {
            // Unlike deletion, an inherited attribute is accepted here; editing it becomes an
            // override.
            if (!effective.TryGetValue(input.Id, out existing) || !IsAttributeAllowed(project, existing, accessMode))
                return Failed(WebUiRes.UiObjectAttributeWasNotFound_Manual, TestLibraryAttributeCode.AttributeNotFound);
            // The stored name is trimmed before the ordinal comparison, so surrounding spaces on
            // the stored name do not count as a rename.
            if (!string.Equals(existing.Name?.Trim(), name, StringComparison.Ordinal))
                return Failed(WebUiRes.UiObjectAttributeNameCannotBeChanged_Manual, TestLibraryAttributeCode.NameChangeNotAllowed);
        }
        else if (input.AttributeStyleFieldId > 0)
        {
            field = FindAvailableObjectField(project, target, input.AttributeStyleFieldId, accessMode);
            // With &&, a field fails either when it is not available or when it is single-instance
            // and already used. A field with AllowMultipleInstances passes any number of times.
            if (field == null || !field.FieldInfo.AllowMultipleInstances && usedSingleFields.Contains(field.ID))
                return Failed(WebUiRes.UiObjectAttributeStyleFieldIsNotAvailable_Manual, TestLibraryAttributeCode.StyleFieldUnavailable);
            // The field is reserved so a later input in the same request cannot use it again.
            if (!field.FieldInfo.AllowMultipleInstances) usedSingleFields.Add(field.ID);
        }

        // Any input without an existing attribute is Added, even when it names a style field.
        var kind = existing == null ? TestLibraryObjectAttributeChangeKind.Added
            : HasSameContent(existing, category, value, input.Entail) ? TestLibraryObjectAttributeChangeKind.Unchanged
            : IsDirect(target.Item, existing) ? TestLibraryObjectAttributeChangeKind.Updated
            : TestLibraryObjectAttributeChangeKind.Overridden;
        return new TestLibraryObjectAttributeValidation(
            TestLibraryAttributeCode.Succeeded,
            string.Empty,
            new TestLibraryObjectAttributeChange(existing, field, category, name, value, input.Entail, kind));
    }

    /// <summary>
    /// Searches only the fields of the item's effective default style. Password fields are refused
    /// in Ai mode only. Promoted fields are refused for case and requirement kinds, which edit them
    /// through the promoted path.
    /// </summary>
    private static AttributeStyleField FindAvailableObjectField(
        Runtime.Code.BusinessLogic.Projects.Project project,
        TestLibraryAttributeTarget target,
        int fieldId,
        TestLibraryAttributeAccessMode accessMode)
    {
        AttributeStyleField field = target.Item.EffectiveDefaultAttributeStyleForThisElement?.Fields
            .Cast<AttributeStyleField>().FirstOrDefault(candidate => candidate.ID == fieldId);
        if (field == null || accessMode == TestLibraryAttributeAccessMode.Ai
            && field.FieldType == AttributeStyleFieldType.Password) return null;
        return UsesSeparatePromotedFields(target) && field.FieldInfo.IsPromoted ? null : field;
    }

    /// <summary>
    /// The name is not compared because ValidateObjectAttribute already requires it to be
    /// unchanged. The stored value is trimmed to match the trimmed input.
    /// </summary>
    private static bool HasSameContent(Attribute attribute, string category, string value, bool entail)
        => string.Equals(attribute.UICategoryName, category, StringComparison.Ordinal)
           && string.Equals(attribute.Value?.Trim() ?? string.Empty, value, StringComparison.Ordinal)
           && attribute.Entail == entail;

    /// <summary>
    /// For example "  QA " becomes "QA", and null or blank becomes Attribute.DefaultUICategoryName.
    /// </summary>
    private static string NormalizeCategory(string value)
        => string.IsNullOrWhiteSpace(value) ? Attribute.DefaultUICategoryName : value.Trim();

    /// <summary>
    /// Failures default to the InvalidValue code unless a caller passes a more specific one.
    /// </summary>
    private static TestLibraryObjectAttributeValidation Failed(string message, TestLibraryAttributeCode code = TestLibraryAttributeCode.InvalidValue)
        => new(code, message, null);

    /// <summary>
    /// Checks permission, then validates against the style that applies to the target item.
    /// </summary>
    public TestLibraryPromotedAttributePlan ValidatePromoted(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        TestLibraryAttributeTarget target,
        IReadOnlyList<TestLibraryPromotedAttributeInput> values,
        TestLibraryAttributeAccessMode accessMode)
    {
        if (!CanEdit(project, user, target)) return TestLibraryPromotedAttributePlan.Failed(TestLibraryAttributeCode.Denied, "");
        return ValidatePromotedValues(
            project,
            target.Item,
            target.Item.EffectiveDefaultAttributeStyleForThisElement,
            values,
            accessMode);
    }

    /// <summary>
    /// Accepts only fields that GetPromotedFields returns for this mode; any other id, such as a
    /// password field in Ai mode, fails with FieldNotFound. Each field may appear once. The target
    /// may be null, in which case every current value is empty. Each change records whether the
    /// normalized value differs from the stored one.
    /// </summary>
    internal TestLibraryPromotedAttributePlan ValidatePromotedValues(
        Runtime.Code.BusinessLogic.Projects.Project project,
        IAttributeAware target,
        AttributeStyle style,
        IReadOnlyList<TestLibraryPromotedAttributeInput> values,
        TestLibraryAttributeAccessMode accessMode)
    {
        values ??= Array.Empty<TestLibraryPromotedAttributeInput>();
        // Fails before any field lookup, with an empty message.
        if (values.Count > MaximumPromotedFieldCount) return TestLibraryPromotedAttributePlan.Failed(TestLibraryAttributeCode.TooManyItems, "");
        var fields = GetPromotedFields(style, accessMode).ToDictionary(field => field.ID);
        var seenFieldIds = new HashSet<int>();
        var changes = new List<TestLibraryPromotedAttributeChange>(values.Count);
        foreach (TestLibraryPromotedAttributeInput item in values)
        {
            if (!seenFieldIds.Add(item.FieldId))
                return TestLibraryPromotedAttributePlan.Failed(TestLibraryAttributeCode.DuplicateId, "");
            if (!fields.TryGetValue(item.FieldId, out AttributeStyleField field))
                return TestLibraryPromotedAttributePlan.Failed(TestLibraryAttributeCode.FieldNotFound, "");
            TestLibraryAttributeNormalization normalized = NormalizeValue(project, field, item.Value, accessMode);
            if (!normalized.IsSuccess)
                return TestLibraryPromotedAttributePlan.Failed(normalized.Code, normalized.Message);
            string currentValue = target?.GetAttribute(field)?.Value ?? string.Empty;
            // In Interface mode a password's stored value goes through
            // PasswordHelper.SafeDecryptPassword first, so it is compared in the same form as the
            // normalized input.
            string currentComparableValue = accessMode == TestLibraryAttributeAccessMode.Interface
                                            && field.FieldType == AttributeStyleFieldType.Password
                ? PasswordHelper.SafeDecryptPassword(currentValue)
                : currentValue;
            // Holds the normalized new value, the raw current value and the changed flag;
            // ApplyPromotedValues writes only flagged entries.
            changes.Add(new TestLibraryPromotedAttributeChange(
                field,
                normalized.Value,
                currentValue,
                !string.Equals(currentComparableValue, normalized.StoredComparableValue, StringComparison.Ordinal)));
        }
        return TestLibraryPromotedAttributePlan.Succeeded(changes);
    }

    /// <summary>
    /// Validates with permission checks, then applies inside a version change scope. The scope is
    /// completed only when the apply reports Succeeded.
    /// </summary>
    public TestLibraryPromotedAttributeResult UpdatePromoted(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        TestLibraryAttributeTarget target,
        IReadOnlyList<TestLibraryPromotedAttributeInput> values,
        TestLibraryAttributeAccessMode accessMode)
    {
        TestLibraryPromotedAttributePlan plan = ValidatePromoted(
            project,
            user,
            target,
            values,
            accessMode);
        if (!plan.IsSuccess)
            return new TestLibraryPromotedAttributeResult(plan.Code, plan.Message, 0);

        using TestCaseVersionChangeScope scope = TestLibraryVersionChange.Begin(target.Item, user);
        TestLibraryPromotedAttributeResult result = ApplyPromotedValues(target.Item, plan);
        if (result.Code == TestLibraryAttributeCode.Succeeded)
            scope?.Complete();
        return result;
    }

    /// <summary>
    /// Writes only entries marked as changed, passing each value through
    /// PrepareEditableValueForStorage before Store. An item with no attribute for a field returns
    /// FieldNotFound with a count of 0. On success the count is plan.ChangedCount, not the number
    /// of loop passes.
    /// </summary>
    internal static TestLibraryPromotedAttributeResult ApplyPromotedValues(
        IAttributeAware target,
        TestLibraryPromotedAttributePlan plan)
    {
        if (!plan.IsSuccess)
            return new TestLibraryPromotedAttributeResult(plan.Code, plan.Message, 0);

        foreach (TestLibraryPromotedAttributeChange change in plan.Changes.Where(change => change.IsChanged))
        {
            Attribute attribute = target.GetAttribute(change.Field);
            if (attribute == null)
                return new TestLibraryPromotedAttributeResult(TestLibraryAttributeCode.FieldNotFound, string.Empty, 0);
            attribute.Value = AttributeViewModelHelper.PrepareEditableValueForStorage(change.Field, change.Value);
            attribute.Store();
        }
        return new TestLibraryPromotedAttributeResult(TestLibraryAttributeCode.Succeeded, string.Empty, plan.ChangedCount);
    }

    /// <summary>
    /// Checks length and the required rule first, then normalizes by field type. The value is not
    /// trimmed. Numeric " 42 " becomes "42" because NumberStyles.Integer allows surrounding
    /// whitespace and a sign. Bool accepts "TRUE" or "1" as "true", and "", "0" or "False" as
    /// "false"; "yes" is invalid. Dates must match yyyy-MM-dd exactly. Other types are returned
    /// unchanged if editable in this mode.
    /// </summary>
    internal static TestLibraryAttributeNormalization NormalizeValue(
        Runtime.Code.BusinessLogic.Projects.Project project,
        AttributeStyleField field,
        string input,
        TestLibraryAttributeAccessMode accessMode)
    {
        string value = input ?? string.Empty;
        if (value.Length > MaximumValueLength)
            return TestLibraryAttributeNormalization.Failed(TestLibraryAttributeCode.ValueTooLong, WebUiRes.UiTheAttributeValueIsTooLong_AI);
        string requiredMessage = AttributeViewModelHelper.GetRequiredValueValidationMessage(field, value);
        if (!string.IsNullOrWhiteSpace(requiredMessage))
            return TestLibraryAttributeNormalization.Failed(TestLibraryAttributeCode.RequiredValueMissing, requiredMessage);

        switch (field.FieldType)
        {
            case AttributeStyleFieldType.Numeric:
                // An empty numeric value is stored as empty; the required check above has already
                // run.
                if (string.IsNullOrWhiteSpace(value)) return TestLibraryAttributeNormalization.Succeeded(string.Empty);
                // Also invalid when the field info carries no integer bounds. The bounds are
                // inclusive, so the minimum and maximum themselves are accepted.
                if (!int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int number)
                    || field.FieldInfo is not AttributeStyleFieldTypeInfoNumericIntegerUpDown numeric
                    || number < numeric.MinValue || number > numeric.MaxValue)
                    return InvalidValue();
                return TestLibraryAttributeNormalization.Succeeded(number.ToString(System.Globalization.CultureInfo.InvariantCulture));
            case AttributeStyleFieldType.Date:
                if (string.IsNullOrWhiteSpace(value)) return TestLibraryAttributeNormalization.Succeeded(string.Empty);
                if (!DateTime.TryParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None, out DateTime date))
                    return InvalidValue();
                // The result is re-formatted, which yields the same yyyy-MM-dd text that was
                // parsed.
                return TestLibraryAttributeNormalization.Succeeded(date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            case AttributeStyleFieldType.Bool:
                if (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1")
                    return TestLibraryAttributeNormalization.Succeeded("true");
                if (value.Equals("false", StringComparison.OrdinalIgnoreCase) || value == "0" || value.Length == 0)
                    return TestLibraryAttributeNormalization.Succeeded("false");
                return InvalidValue();
            case AttributeStyleFieldType.DropDown:
                return NormalizeDropDown(project, field, value);
            case AttributeStyleFieldType.MultiSelect:
                return NormalizeMultiSelect(field, value);
            case AttributeStyleFieldType.URL:
                // Risky link schemes are rejected only in Ai mode; Interface mode stores any URL
                // text.
                if (accessMode == TestLibraryAttributeAccessMode.Ai
                    && IsDangerousLink(value)) return InvalidValue();
                return TestLibraryAttributeNormalization.Succeeded(value);
            case AttributeStyleFieldType.Password:
                // Password values are accepted only in Interface mode, and other modes report
                // FieldNotFound as if the field did not exist.
                if (accessMode != TestLibraryAttributeAccessMode.Interface)
                    return TestLibraryAttributeNormalization.Failed(TestLibraryAttributeCode.FieldNotFound, "");
                return TestLibraryAttributeNormalization.Succeeded(value);
            default:
                // Covers single-line, multi-line and traffic fields; any other type not handled
                // above is refused.
                if (!IsPromotedFieldEditable(field, accessMode))
                    return TestLibraryAttributeNormalization.Failed(TestLibraryAttributeCode.FieldNotFound, "");
                return TestLibraryAttributeNormalization.Succeeded(value);
        }
    }

    /// <summary>
    /// Empty input stores empty. A non-enterable list needs an exact, case-sensitive match against
    /// an item expanded the same way CreatePromotedFieldContext shows it. An enterable list accepts
    /// any text.
    /// </summary>
    private static TestLibraryAttributeNormalization NormalizeDropDown(
        Runtime.Code.BusinessLogic.Projects.Project project,
        AttributeStyleField field,
        string value)
    {
        if (string.IsNullOrEmpty(value)) return TestLibraryAttributeNormalization.Succeeded(string.Empty);
        if (field.FieldInfo is not AttributeStyleFieldTypeInfoDropDownList dropDown)
            return InvalidValue();
        if (!dropDown.TextEnterable
            && !dropDown.DropDownItems.Select(item => project.Settings.ExpandTinyPlaceholders(item) ?? string.Empty)
                .Contains(value, StringComparer.Ordinal))
            return InvalidValue();
        return TestLibraryAttributeNormalization.Succeeded(value);
    }

    /// <summary>
    /// Splits on ';', trims each part and drops empty parts, then rejects duplicates or items not
    /// in the list. The remaining items are joined with ';' and no spaces. For example "A; B;;"
    /// becomes "A;B", while "A;A" is invalid. Items are compared with the list as stored, without
    /// placeholder expansion.
    /// </summary>
    private static TestLibraryAttributeNormalization NormalizeMultiSelect(AttributeStyleField field, string value)
    {
        if (string.IsNullOrWhiteSpace(value)) return TestLibraryAttributeNormalization.Succeeded(string.Empty);
        if (field.FieldInfo is not AttributeStyleFieldTypeInfoMultiSelectDropDownList multi)
            return InvalidValue();
        string[] items = value.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (items.Distinct(StringComparer.Ordinal).Count() != items.Length
            || items.Any(item => !multi.DropDownItems.Contains(item, StringComparer.Ordinal)))
            return InvalidValue();
        return TestLibraryAttributeNormalization.Succeeded(string.Join(";", items));
    }

    private static bool IsDangerousLink(string value)
    {
        // Tab and newline characters are removed first, as browsers ignore them inside a URL.
        string link = new string(value.Where(c => c != '\t' && c != '\n' && c != '\r').ToArray()).TrimStart();
        // Prefixes are matched case-insensitively after leading whitespace is trimmed, so "
        // Java\tScript:x" becomes "JavaScript:x" and matches.
        return link.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)
               || link.StartsWith("data:", StringComparison.OrdinalIgnoreCase)
               || link.StartsWith("vbscript:", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Shared by every per-type rejection so they all report the same code and message.
    /// </summary>
    private static TestLibraryAttributeNormalization InvalidValue()
        => TestLibraryAttributeNormalization.Failed(TestLibraryAttributeCode.InvalidValue, WebUiRes.UiTheAttributeValueIsInvalid_AI);

    /// <summary>
    /// Requirement kinds must match exactly, unlike the test library kinds. The item must implement
    /// ITitle, so a missing item (null) also yields null. The route segment builds the requirement
    /// page URL.
    /// </summary>
    private static TestLibraryAttributeTarget ResolveRequirementTarget(Runtime.Code.BusinessLogic.Projects.Project project, string kind, int id)
    {
        RequirementsManager manager = project.RequirementsManager;
        (IAttributeAware Item, string Route) resolved = kind switch
        {
            "requirement-folder" => (manager.GetFolderByID(id), "folder"),
            "requirement-document" => (manager.GetDocumentByID(id), "document"),
            "requirement-chapter" => (manager.GetChapterByID(id), "chapter"),
            _ => (null, string.Empty)
        };
        if (resolved.Item is not ITitle title) return null;
        return new TestLibraryAttributeTarget(kind, resolved.Item, title.TitleIntelligent, $"/project/requirements/{resolved.Route}/{id}", null);
    }

    /// <summary>
    /// Folders need the project's requirement folder setting as well as update rights; documents
    /// and chapters need only the rights.
    /// </summary>
    private static bool CanEditRequirement(Runtime.Code.BusinessLogic.Projects.Project project, User user, IAttributeAware item)
        => item switch
        {
            ReqFolder folder => project.Settings.ReqFoldersEnabled && RequirementStructure.CanUpdate(project, user, folder),
            ReqDocument document => RequirementStructure.CanUpdate(project, user, document),
            ReqChapter chapter => RequirementStructure.CanUpdate(project, user, chapter),
            _ => false
        };

    /// <summary>
    /// Case and requirement kinds edit promoted fields separately, so those fields are hidden from
    /// the object field lists; units keep them among the object fields.
    /// </summary>
    private static bool UsesSeparatePromotedFields(TestLibraryAttributeTarget target)
        => target.Kind == "case" || TestLibraryAttributeKinds.IsRequirement(target.Kind);
}
