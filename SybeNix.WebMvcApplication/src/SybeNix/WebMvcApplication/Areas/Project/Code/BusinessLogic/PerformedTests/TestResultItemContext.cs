/*
 * Immutable record bundling one result item with its test run, planned case variant, candidate
 * result definitions, promoted fields and description and duration limits.
 */
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// ResultDefinitionId is nullable, so an item can hold no selected definition; the record enforces
/// none of the limits it carries.
/// </summary>
public sealed record TestResultItemContext(
    int TestRunId,
    string TestRunTitle,
    string TestRunState,
    int PlannedTestCaseVariantId,
    int PlannedTestCaseId,
    string PlannedTestCaseTitle,
    string VariantTitle,
    string Path,
    int ResultItemId,
    int? ResultDefinitionId,
    string Description,
    int DurationSeconds,
    string DescriptionFormat,
    bool EmptyResultAllowed,
    IReadOnlyList<TestResultDefinitionContext> ResultDefinitions,
    IReadOnlyList<TestLibraryPromotedFieldContext> PromotedFields,
    int MaximumDescriptionLength,
    int MaximumDurationSeconds);
