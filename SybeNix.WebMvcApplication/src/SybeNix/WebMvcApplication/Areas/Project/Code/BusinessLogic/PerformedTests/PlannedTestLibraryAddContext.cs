/*
 * Immutable records carry data for adding library sources to a planned-test target: a paged list
 * of sources and variants, counts describing a selection's effect, and a prepared selection that
 * holds its own impact counts.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.RuntimeBase.Code.Collections;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Sources holds one page: Offset and HasMore place it within TotalSourceCount.
/// </summary>
public sealed record PlannedTestLibraryAddContext(
	string TargetKind,
	int TargetId,
	string TargetTitle,
	string TargetPath,
	string ContextKind,
	IReadOnlyList<PlannedTestLibrarySourceItem> Sources,
	IReadOnlyList<PlannedTestLibraryVariantItem> Variants,
	int TotalSourceCount,
	int Offset,
	bool HasMore,
	int MaximumExplicitSourceCount);

public sealed record PlannedTestLibraryAddImpact(
	int UnitCount,
	int CaseCount,
	int MatchingCaseCount,
	int SelectedVariantCount,
	int MatchingVariantCount)
{
	/// <summary>
	/// Computed on every read, so 10 cases with 7 matching gives 3.
	/// </summary>
	public int FilteredOutCaseCount => CaseCount - MatchingCaseCount;
}

public sealed record PlannedTestLibraryAddPreparation(
	PlannedTestLibraryAddCode Code,
	PlannedTestLibraryTarget Target,
	ITree<TestUnitOrCaseOrVariantHolder> SelectedTree,
	TestCaseVariantValueCollectionCollection SelectedVariantValues,
	IReadOnlyList<Runtime.Code.BusinessLogic.Base.DBObjectBase> SourceObjects,
	IReadOnlyList<TestCaseVariant> SelectedVariants,
	PlannedTestLibraryAddImpact Impact);
