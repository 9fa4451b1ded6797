/*
 * Defines the request and response shapes for actions on performed-test tree items. These cover
 * batch actions, linked items, duplicating, archiving, moving, drag and drop, copy or cut and
 * paste, sorting children, adding library items and synchronizing test cases, plus a dashboard
 * model. Items are named by an int id together with a string ItemKind. Move and paste requests
 * carry their direction and operation as plain strings, for which their classes declare string
 * constants. Duplicate requests default to copying permissions, units and cases, and test runs,
 * with clone mode ResetState, unless the client sends other values.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsItemActionRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; } = string.Empty;
}

/// <summary>
/// Wraps a list of id and ItemKind pairs; the list starts empty.
/// </summary>
public sealed class PerformedTestsItemsActionRequest
{
    public List<PerformedTestsItemActionRequest> Items { get; set; } = new List<PerformedTestsItemActionRequest>();
}

/// <summary>
/// Identifies a linked item by id and table name, alongside the planned case id.
/// </summary>
public sealed class PerformedTestsLinkedItemActionRequest
{
    public int PlannedCaseId { get; set; }

    public int ItemId { get; set; }

    public string ItemTableName { get; set; } = string.Empty;
}

public sealed class PerformedTestsDuplicateToRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; } = string.Empty;

    public int TargetParentId { get; set; }

    public string NewName { get; set; } = string.Empty;

    /// <summary>
    /// All three Copy flags start as true, so a request that omits them has every one of them set.
    /// </summary>
    public bool CopyPermissions { get; set; } = true;

    public bool CopyPlannedTestUnitsAndTestCases { get; set; } = true;

    public bool CopyTestRuns { get; set; } = true;

    /// <summary>
    /// Defaults to TestRunCloneMode.ResetState, while RefreshTestCasesFromLibrary defaults to
    /// false.
    /// </summary>
    public TestRunCloneMode CloneMode { get; set; } = TestRunCloneMode.ResetState;

    public bool RefreshTestCasesFromLibrary { get; set; }
}

public sealed class PerformedTestsDuplicateToResponse
{
    public bool IsSuccess { get; set; }

    /// <summary>
    /// Stays 0 unless it is set, so read it together with IsSuccess.
    /// </summary>
    public int DuplicatedItemId { get; set; }

    public string Message { get; set; } = string.Empty;

    public string DuplicatedItemKind { get; set; } = string.Empty;

    public string DuplicatedItemTitle { get; set; } = string.Empty;
}

public sealed class PerformedTestsDuplicateTargetsViewModel
{
    public int Id { get; set; }

    public string ItemKind { get; set; } = string.Empty;

    public string Title { get; set; } = string.Empty;

    public string SuggestedNewName { get; set; } = string.Empty;

    /// <summary>
    /// An int that starts at 0 unless it is set; it pairs with the Targets list, whose entries also
    /// use int ids.
    /// </summary>
    public int SelectedTargetParentId { get; set; }

    public bool CanDuplicateBugTrackerFeedback { get; set; }

    public List<PerformedTestsDuplicateTargetViewModel> Targets { get; set; } = new List<PerformedTestsDuplicateTargetViewModel>();
}

public sealed class PerformedTestsDuplicateTargetViewModel
{
    public int Id { get; set; }

    public string Text { get; set; } = string.Empty;
}

public sealed class PerformedTestsArchiveRequest
{
    public int Id { get; set; }

    public string ItemKind { get; set; } = string.Empty;

    public int ArchiveId { get; set; }
}

public sealed class PerformedTestsArchiveTargetViewModel
{
    public int Id { get; set; }

    public string Text { get; set; } = string.Empty;
}

/// <summary>
/// Unlike the other models in this file, Id is a string here.
/// </summary>
public sealed class PerformedTestsTreeSignalViewModel
{
    public string Id { get; set; } = string.Empty;

    public string ResultSignalCssClass { get; set; } = string.Empty;

    public string ResultSignalColor { get; set; } = string.Empty;

    public string ResultSignalCaption { get; set; } = string.Empty;
}

public sealed class PerformedTestsItemMoveRequest
{
    /// <summary>
    /// Direction is a plain string that starts empty; these four lowercase constants are the values
    /// the class declares for it.
    /// </summary>
    public const string UpDirection = "up";
    public const string DownDirection = "down";
    public const string FirstDirection = "first";
    public const string LastDirection = "last";

    public int Id { get; set; }

    public string ItemKind { get; set; } = string.Empty;

    public string Direction { get; set; } = string.Empty;
}

public sealed class PerformedTestsDragDropRequest
{
    public int SourceId { get; set; }

    public string SourceItemKind { get; set; } = string.Empty;

    public int TargetId { get; set; }

    public string TargetItemKind { get; set; } = string.Empty;

    /// <summary>
    /// Both placement flags default to false.
    /// </summary>
    public bool DropInsideItem { get; set; }

    public bool InsertAfter { get; set; }
}

public sealed class PerformedTestsPasteRequest
{
    /// <summary>
    /// Operation is a plain string that starts empty; the class declares these two constants for
    /// it, and the many-item paste request uses the same property.
    /// </summary>
    public const string CopyOperation = "copy";
    public const string CutOperation = "cut";

    public int SourceId { get; set; }

    public string SourceItemKind { get; set; } = string.Empty;

    public int TargetParentId { get; set; }

    public string TargetParentItemKind { get; set; } = string.Empty;

    public string Operation { get; set; } = string.Empty;
}

/// <summary>
/// A single target and operation apply to every listed source.
/// </summary>
public sealed class PerformedTestsPasteManyRequest
{
    public List<PerformedTestsPasteSourceRequest> Items { get; set; } = new List<PerformedTestsPasteSourceRequest>();

    public int TargetParentId { get; set; }

    public string TargetParentItemKind { get; set; } = string.Empty;

    public string Operation { get; set; } = string.Empty;
}

public sealed class PerformedTestsPasteSourceRequest
{
    public int SourceId { get; set; }

    public string SourceItemKind { get; set; } = string.Empty;
}

public sealed class PerformedTestsSortChildrenRequest
{
    public int ParentId { get; set; }

    public string ParentItemKind { get; set; } = string.Empty;
}

public sealed class PerformedTestsAddLibraryItemsRequest
{
    public int TargetId { get; set; }

    public string TargetItemKind { get; set; } = string.Empty;

    public bool KeepTreeStructure { get; set; }

    /// <summary>
    /// A free string that starts empty, unlike the typed id lists below.
    /// </summary>
    public string SelectionMode { get; set; } = string.Empty;

    public List<int> TestUnitIds { get; set; } = new List<int>();

    public List<int> TestCaseIds { get; set; } = new List<int>();

    /// <summary>
    /// Unlike the unit and case id lists, this has no initializer, so it is null when not posted
    /// and an empty list when posted empty.
    /// </summary>
    public List<int> TestCaseVariantIds { get; set; }
}

public sealed class PerformedTestsLibraryVariantItemViewModel
{
    public int Id { get; set; }

    public string Title { get; set; } = string.Empty;

    public string ValuesCaption { get; set; } = string.Empty;

    public bool IsPrimary { get; set; }
}

public sealed class PerformedTestsSynchronizeTestCasesRequest
{
    public int TestPlanId { get; set; }

    public List<int> PlannedTestCaseIds { get; set; } = new List<int>();

    public string SyncKind { get; set; } = string.Empty;
}

public sealed class PerformedTestsSynchronizeTestCasesInfoViewModel
{
    public bool IsSuccess { get; set; }

    public string Title { get; set; } = string.Empty;

    public List<PerformedTestsSynchronizeTestCaseViewModel> Items { get; set; } = new List<PerformedTestsSynchronizeTestCaseViewModel>();

    public List<PerformedTestsSynchronizeKindViewModel> SyncKinds { get; set; } = new List<PerformedTestsSynchronizeKindViewModel>();

    /// <summary>
    /// A string like SyncKind on the request; it starts empty.
    /// </summary>
    public string DefaultSyncKind { get; set; } = string.Empty;
}

public sealed class PerformedTestsDashboardViewModel
{
    public string Title { get; set; } = string.Empty;

    public string TypeCaption { get; set; } = string.Empty;

    public string TotalDuration { get; set; } = string.Empty;

    public List<PerformedTestsDashboardSummaryItemViewModel> Summary { get; set; } = new List<PerformedTestsDashboardSummaryItemViewModel>();

    public List<PerformedTestsDashboardResultDistributionItemViewModel> ResultDistribution { get; set; } = new List<PerformedTestsDashboardResultDistributionItemViewModel>();

    public List<PerformedTestsDashboardCumulatedRowViewModel> CumulatedRows { get; set; } = new List<PerformedTestsDashboardCumulatedRowViewModel>();

    /// <summary>
    /// An array with no initializer, so it may be null while the list fields on this model start
    /// empty.
    /// </summary>
    public PlannedCaseAssignmentDashboardRow[] AssignmentCases { get; set; }

    public bool CanAssignCases { get; set; }

    public int AssignmentRunId { get; set; }

    public int AssignmentActorId { get; set; }

    /// <summary>
    /// The count, the limit and IsCumulatedRowLimitExceeded are set separately; nothing here
    /// computes the flag from the two numbers.
    /// </summary>
    public int CumulatedRowCount { get; set; }

    public bool IsCumulatedRowLimitExceeded { get; set; }

    public int CumulatedRowLimit { get; set; }
}
