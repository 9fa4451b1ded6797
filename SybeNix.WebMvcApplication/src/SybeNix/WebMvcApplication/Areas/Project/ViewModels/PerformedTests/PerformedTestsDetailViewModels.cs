/*
 * Defines the data shapes for showing and saving the detail pane of planned units and planned test
 * cases among performed tests. The detail view models carry titles, paths, HTML fields, nullable
 * run and variant ids and a set of Can* flags. The matching update requests carry what the client
 * posts back. Each variant option repeats the per-variant HTML, quick rows and dynamic attributes
 * that the case model also holds at top level. SelectedVariantId in both the case model and its
 * update request names one of those variants by id. Quick grid edits travel as row and cell save
 * values keyed by quick style field id.
 */
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

/// <summary>
/// A generic id and text pair; the test run edit info model uses it for its States list.
/// </summary>
public sealed class PerformedTestsSelectItemViewModel
{
    public int Id { get; set; }

    public string Text { get; set; } = string.Empty;
}

public sealed class PerformedTestsPlannedUnitDetailViewModel
{
    public int Id { get; set; }

    public bool CanEdit { get; set; }

    public string Title { get; set; } = string.Empty;

    public string Path { get; set; } = string.Empty;

    public bool CanOpenDashboard { get; set; }

    public bool CanOpenAttachments { get; set; }

    public bool CanExportReportData { get; set; }

    public bool CanAddLibraryItems { get; set; }

    public bool CanCopy { get; set; }

    public bool CanCut { get; set; }

    public bool CanDuplicate { get; set; }

    public bool CanDelete { get; set; }

    public bool CanPaste { get; set; }

    public bool CanMoveUp { get; set; }

    public bool CanMoveDown { get; set; }

    /// <summary>
    /// Nullable, so a unit can have no run id. The same trio of TestRunId, PlannedTestCaseVariantId
    /// and CanContinueTestRun also appears on the case and variant models.
    /// </summary>
    public int? TestRunId { get; set; }

    public int? PlannedTestCaseVariantId { get; set; }

    public bool CanContinueTestRun { get; set; }

    public bool ShowDescriptionEditor { get; set; }

    public string DescriptionHtml { get; set; } = string.Empty;

    public List<PerformedTestsInformationItemViewModel> InformationItems { get; set; } = new List<PerformedTestsInformationItemViewModel>();
}

public sealed class PerformedTestsPlannedUnitDetailUpdateRequest
{
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Unlike Title, this has no initializer, so an omitted value reads as null rather than as an
    /// empty string.
    /// </summary>
    public string DescriptionHtml { get; set; }
}

public sealed class PerformedTestsPlannedCaseDetailViewModel
{
    public int Id { get; set; }

    /// <summary>
    /// One input to HasQuickRowsGrid; when this is false, that property is false whatever
    /// QuickStyle holds.
    /// </summary>
    public bool IsQuick { get; set; }

    public bool IsTemplateContext { get; set; }

    public bool CanEdit { get; set; }

    public string Title { get; set; } = string.Empty;

    public string Path { get; set; } = string.Empty;

    public bool CanOpenDashboard { get; set; }

    public bool CanOpenAttachments { get; set; }

    public bool CanExportReportData { get; set; }

    public bool CanShowLinkedItems { get; set; }

    public bool CanCopy { get; set; }

    public bool CanCut { get; set; }

    public bool CanDuplicate { get; set; }

    public bool CanDelete { get; set; }

    public bool CanMoveUp { get; set; }

    public bool CanMoveDown { get; set; }

    public int? TestRunId { get; set; }

    public int? PlannedTestCaseVariantId { get; set; }

    public bool CanContinueTestRun { get; set; }

    public bool ShowDescriptionEditor { get; set; }

    public string DescriptionHtml { get; set; } = string.Empty;

    public string PreferredLinkUrl { get; set; } = string.Empty;

    public bool ShowPrerequisitesEditor { get; set; }

    public string PrerequisitesHtml { get; set; } = string.Empty;

    public bool ShowTestStepsEditor { get; set; }

    public string TestStepsHtml { get; set; } = string.Empty;

    public bool ShowExpectedResultsEditor { get; set; }

    public string ExpectedResultsHtml { get; set; } = string.Empty;

    public int SelectedVariantId { get; set; }

    /// <summary>
    /// Has no initializer and may be null; HasQuickRowsGrid checks both this and its Fields before
    /// reading them.
    /// </summary>
    public QuickStyleViewModel QuickStyle { get; set; }

    public bool CanEditQuickRows { get; set; }

    /// <summary>
    /// One dictionary per grid row, with string keys and untyped values; it starts as an empty
    /// list.
    /// </summary>
    public List<Dictionary<string, object>> QuickRowsDataAsDictionary { get; set; } = new List<Dictionary<string, object>>();

    /// <summary>
    /// Computed on each read and not stored. The &amp;&amp; chain short-circuits, so Any never runs
    /// on a null style or a null field list. The result is true only when the case is quick and at
    /// least one style field has main type EditorGrid. Example: IsQuick is true and QuickStyle has
    /// two fields, a text field and an EditorGrid field, so the result is true; if neither field is
    /// EditorGrid, the result is false.
    /// </summary>
    public bool HasQuickRowsGrid => IsQuick
        && QuickStyle != null
        && QuickStyle.Fields != null
        && System.Linq.Enumerable.Any(
            QuickStyle.Fields,
            x => x.FieldMainType == SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleFieldMainType.EditorGrid);

    /// <summary>
    /// Each option carries its own copy of the variant-level HTML, quick rows and attributes,
    /// alongside the top-level fields on this model.
    /// </summary>
    public List<PerformedTestsPlannedCaseVariantOptionViewModel> Variants { get; set; } = new List<PerformedTestsPlannedCaseVariantOptionViewModel>();

    public List<AttributeViewModel> DynamicAttributes { get; set; } = new List<AttributeViewModel>();

    public bool HasObjectAttributesSection { get; set; }

    public bool CanEditObjectAttributes { get; set; }

    public List<PerformedTestsObjectAttributeViewModel> ObjectAttributes { get; set; } = new List<PerformedTestsObjectAttributeViewModel>();

    /// <summary>
    /// Kept apart from ObjectAttributes; both lists start empty.
    /// </summary>
    public List<PerformedTestsObjectAttributeStyleFieldViewModel> AvailableObjectAttributeStyleFields { get; set; } = new List<PerformedTestsObjectAttributeStyleFieldViewModel>();

    public List<AttributeViewModel> VariantDynamicAttributes { get; set; } = new List<AttributeViewModel>();

    public List<PerformedTestsInformationItemViewModel> InformationItems { get; set; } = new List<PerformedTestsInformationItemViewModel>();
}

public sealed class PerformedTestsPlannedCaseVariantOptionViewModel
{
    public bool HasManagedTestSteps { get; set; }

    public bool HasManagedExpectedResults { get; set; }

    public int Id { get; set; }

    public string Title { get; set; } = string.Empty;

    public bool IsPrimary { get; set; }

    public bool CanOpenDashboard { get; set; }

    public bool CanOpenAttachments { get; set; }

    public bool CanExportReportData { get; set; }

    public int? TestRunId { get; set; }

    public int? PlannedTestCaseVariantId { get; set; }

    public bool CanContinueTestRun { get; set; }

    public string PrerequisitesHtml { get; set; } = string.Empty;

    public string TestStepsHtml { get; set; } = string.Empty;

    public string ExpectedResultsHtml { get; set; } = string.Empty;

    public List<Dictionary<string, object>> QuickRowsDataAsDictionary { get; set; } = new List<Dictionary<string, object>>();

    public List<AttributeViewModel> VariantDynamicAttributes { get; set; } = new List<AttributeViewModel>();

}

/// <summary>
/// ObjectAttributes and DeletedObjectAttributeIds start as empty lists. The HTML strings, QuickRows
/// and both dynamic attribute lists have no initializer, so they stay null when not posted, and a
/// null list reads differently from an empty one.
/// </summary>
public sealed class PerformedTestsPlannedCaseDetailUpdateRequest
{
    public string Title { get; set; } = string.Empty;

    public string DescriptionHtml { get; set; }

    public int SelectedVariantId { get; set; }

    public string PrerequisitesHtml { get; set; }

    public string TestStepsHtml { get; set; }

    public string ExpectedResultsHtml { get; set; }

    public List<PerformedTestsQuickRowSaveValue> QuickRows { get; set; }

    public List<PerformedTestsDynamicAttributeSaveValue> DynamicAttributes { get; set; }

    public List<PerformedTestsDynamicAttributeSaveValue> VariantDynamicAttributes { get; set; }

    public List<PerformedTestsObjectAttributeSaveValue> ObjectAttributes { get; set; } = new List<PerformedTestsObjectAttributeSaveValue>();

    /// <summary>
    /// A plain list of ids, kept apart from the ObjectAttributes save values; it starts empty.
    /// </summary>
    public List<int> DeletedObjectAttributeIds { get; set; } = new List<int>();
}

public sealed class PerformedTestsQuickRowSaveValue
{
    /// <summary>
    /// Null when the posted row carries no id.
    /// </summary>
    public int? Id { get; set; }

    public List<PerformedTestsQuickCellSaveValue> Cells { get; set; } = new List<PerformedTestsQuickCellSaveValue>();
}

public sealed class PerformedTestsQuickCellSaveValue
{
    /// <summary>
    /// Names the quick style field that the cell belongs to. Value is always a string, whatever the
    /// field type, and starts empty.
    /// </summary>
    public int QuickStyleFieldId { get; set; }

    public string Value { get; set; } = string.Empty;
}
