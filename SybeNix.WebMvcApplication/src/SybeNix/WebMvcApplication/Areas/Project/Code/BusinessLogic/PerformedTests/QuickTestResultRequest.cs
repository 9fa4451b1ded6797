/*
 * Immutable record holding one quick test result submission.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Callers that leave out the trailing arguments get the Ai access mode and no last performed
/// variant id.
/// </summary>
public sealed record QuickTestResultRequest(
    int PlannedTestCaseVariantId,
    IReadOnlyList<QuickTestRowInput> Rows,
    int DurationSeconds,
    IReadOnlyList<WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryPromotedAttributeInput> PromotedFields,
    WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryAttributeAccessMode AttributeAccessMode = WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryAttributeAccessMode.Ai,
    int? LastPerformedPlannedTestCaseVariantId = null);
