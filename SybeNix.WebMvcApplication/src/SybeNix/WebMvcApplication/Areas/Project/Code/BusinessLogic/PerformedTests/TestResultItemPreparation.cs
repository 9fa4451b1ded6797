/*
 * Two immutable records carry a test result submission. The request holds the caller's input for
 * one planned test case variant. The preparation pairs that request with the resolved run,
 * variant, existing result item, result definition and attribute plan, plus flags for what would
 * be created or changed.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Callers that omit the optional parameters get RequireResult true, Ai attribute access and no
/// last performed variant id.
/// </summary>
public sealed record TestResultItemRequest(
    int PlannedTestCaseVariantId,
    int? ResultDefinitionId,
    string Description,
    int DurationSeconds,
    IReadOnlyList<TestLibraryPromotedAttributeInput> PromotedFields,
    bool RequireResult = true,
    TestLibraryAttributeAccessMode AttributeAccessMode = TestLibraryAttributeAccessMode.Ai,
    int? LastPerformedPlannedTestCaseVariantId = null);

/// <summary>
/// ExistingResultItem and ResultDefinition may be null. The four booleans record separately whether
/// an item is created and whether the definition, description and duration change.
/// </summary>
public sealed record TestResultItemPreparation(
    TestResultItemCode Code,
    TestRun TestRun,
    PlannedTestCaseVariant Variant,
    PlannedTestCaseResultItem? ExistingResultItem,
    TestResult? ResultDefinition,
    TestResultItemRequest Request,
    TestLibraryPromotedAttributePlan AttributePlan,
    bool CreatesResultItem,
    bool ChangesResultDefinition,
    bool ChangesDescription,
    bool ChangesDuration);
