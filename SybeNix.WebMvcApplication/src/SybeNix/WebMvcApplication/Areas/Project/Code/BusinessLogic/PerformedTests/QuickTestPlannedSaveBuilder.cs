/*
 * Immutable records that describe a planned quick-test save; each row plan holds its row, the
 * existing detail and its list of per-cell plans.
 */
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record QuickTestCellPlan(
    QuickStyleField Field,
    string ValueRaw,
    TestResult ResultDefinition,
    bool IsChanged);

/// <summary>
/// Record equality compares Cells by list reference, not by contents, and nothing here derives
/// ChangedCellCount from the cells' IsChanged flags, so whoever builds it must keep them
/// consistent.
/// </summary>
public sealed record QuickTestRowPlan(
    PlannedTestCaseQuickRow Row,
    PlannedTestCaseResultItemDetail ExistingDetail,
    IReadOnlyList<QuickTestCellPlan> Cells,
    TestResult ResultDefinition,
    int ChangedCellCount,
    bool ChangesResultDefinition);
