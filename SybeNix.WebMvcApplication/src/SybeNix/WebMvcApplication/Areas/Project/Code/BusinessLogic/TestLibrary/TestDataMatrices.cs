/*
 * Immutable result records for test data matrix work: a preview carrying the combinations with
 * candidate, existing and missing counts, and an apply result carrying added and existing counts
 * and a selected variant id.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestDataMatrixPreview(
    TestDataMatrixCode Code,
    TestDataMatrixContext Context,
    IReadOnlyList<TestDataMatrixCombination> Combinations,
	int CandidateCount,
    int ExistingCount,
    int MissingCount);

public sealed record TestDataMatrixApplyResult(
    TestDataMatrixCode Code,
    TestDataMatrixContext Context,
	int AddedCount,
    int ExistingCount,
    int SelectedVariantId);
