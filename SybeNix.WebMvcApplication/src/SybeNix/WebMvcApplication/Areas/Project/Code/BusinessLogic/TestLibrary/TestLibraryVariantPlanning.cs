/*
 * Immutable records carry a variant replacement through its stages: raw input with value ids,
 * normalized variants with their values, a replace plan, and the final replace or text result.
 * Each outcome record pairs a TestLibraryVariantCode with a payload. The Succeeded factories of
 * the plan and the replace result fix EffectiveLimit at 0. Every Failed factory empties the
 * payload and zeroes the counts.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryVariantInput(int? Id, bool IsPrimary, IReadOnlyList<int> ValueIds);
public sealed record TestLibraryNormalizedVariant(int? Id, bool IsPrimary, IReadOnlyList<TestVariantValue> Values);
public sealed record TestLibraryVariantReplacePlan(TestLibraryVariantCode Code, IReadOnlyList<TestLibraryNormalizedVariant> Variants, int SelectedVariantId, int AddedCount, int UpdatedCount, int RemovedCount, int EffectiveLimit)
{
    /// <summary>
    /// IsSuccess is derived from Code alone, so it agrees with whichever factory built the plan.
    /// </summary>
    public bool IsSuccess => Code == TestLibraryVariantCode.Succeeded;
    public static TestLibraryVariantReplacePlan Succeeded(IReadOnlyList<TestLibraryNormalizedVariant> variants, int selectedVariantId, int addedCount, int updatedCount, int removedCount) => new(TestLibraryVariantCode.Succeeded, variants, selectedVariantId, addedCount, updatedCount, removedCount, 0);
    /// <summary>
    /// A failed plan has no variants and a SelectedVariantId of 0. effectiveLimit stays 0 unless
    /// the caller passes one along with the code.
    /// </summary>
    public static TestLibraryVariantReplacePlan Failed(TestLibraryVariantCode code, int effectiveLimit = 0) => new(code, Array.Empty<TestLibraryNormalizedVariant>(), 0, 0, 0, 0, effectiveLimit);
}
public sealed record TestLibraryVariantReplaceResult(TestLibraryVariantCode Code, TestCaseVariant? SelectedVariant, int AddedCount, int UpdatedCount, int RemovedCount, int EffectiveLimit)
{
    public static TestLibraryVariantReplaceResult Succeeded(TestCaseVariant selected, int addedCount, int updatedCount, int removedCount) => new(TestLibraryVariantCode.Succeeded, selected, addedCount, updatedCount, removedCount, 0);
    /// <summary>
    /// On failure SelectedVariant is null, so callers should check Code before using it.
    /// </summary>
    public static TestLibraryVariantReplaceResult Failed(TestLibraryVariantCode code, int effectiveLimit = 0) => new(code, null, 0, 0, 0, effectiveLimit);
}
public sealed record TestLibraryVariantTextResult(TestLibraryVariantCode Code, TestCaseVariant? Variant)
{
    public static TestLibraryVariantTextResult Succeeded(TestCaseVariant variant) => new(TestLibraryVariantCode.Succeeded, variant);
    public static TestLibraryVariantTextResult Failed(TestLibraryVariantCode code) => new(code, null);
}
