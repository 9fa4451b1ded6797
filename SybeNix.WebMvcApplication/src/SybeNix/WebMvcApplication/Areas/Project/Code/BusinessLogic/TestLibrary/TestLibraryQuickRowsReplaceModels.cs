using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Describes one planned replacement of quick-table rows for one TestLibrary PAR variant.
/// </summary>
public sealed record TestLibraryQuickRowsReplacePlan( TestLibraryVariantCode Code,
                                                  TestCaseVariant? Variant,
                                                  IReadOnlyList<TestLibraryQuickRowInput> Rows,
                                                  IReadOnlyList<QuickStyleField> Fields,
                                                  int AddedCount,
                                                  int UpdatedCount,
                                                  int RemovedCount,
                                                  int EffectiveLimit ) {
  /// <summary>
  /// Only the Succeeded code counts as success; every other code, including any added later, reads
  /// as failure. Variant is non-null only on this path, since Succeeded requires a variant and
  /// Failed always stores null.
  /// </summary>
  public bool IsSuccess => Code == TestLibraryVariantCode.Succeeded;

  /// <summary>
  /// Creates a successful quick-table replace plan.
  /// </summary>
  /// <param name="variant">
  /// Variant that owns the target quick table.
  /// </param>
  /// <param name="rows">
  /// Planned target rows for the quick table.
  /// </param>
  /// <param name="fields">
  /// Target-table columns used to persist normalized quick-table values.
  /// </param>
  /// <param name="addedCount">
  /// Number of rows planned for insertion.
  /// </param>
  /// <param name="updatedCount">
  /// Number of rows planned for update.
  /// </param>
  /// <param name="removedCount">
  /// Number of existing rows planned for deletion.
  /// </param>
  /// <returns>
  /// Successful quick-table replace plan.
  /// </returns>
  public static TestLibraryQuickRowsReplacePlan Succeeded( TestCaseVariant variant,
                                                          IReadOnlyList<TestLibraryQuickRowInput> rows,
                                                          IReadOnlyList<QuickStyleField> fields,
                                                          int addedCount,
                                                          int updatedCount,
                                                          int removedCount ) {
    // EffectiveLimit is always zero on success. The limit is reported only with a failure, so a
    // zero here does not mean the table has no row limit.
    return new TestLibraryQuickRowsReplacePlan( TestLibraryVariantCode.Succeeded,
                                           variant,
                                           rows,
                                           fields,
                                           addedCount,
                                           updatedCount,
                                           removedCount,
                                           EffectiveLimit: 0 );
  }

  /// <summary>
  /// Creates a failed quick-table replace plan.
  /// </summary>
  /// <param name="code">
  /// Failure code identifying why the quick-table replace could not be planned.
  /// </param>
  /// <param name="effectiveLimit">
  /// Effective row limit applied before preparing quick-table rows.
  /// </param>
  /// <returns>
  /// Failed quick-table replace plan.
  /// </returns>
  public static TestLibraryQuickRowsReplacePlan Failed( TestLibraryVariantCode code,
                                                       int effectiveLimit = 0 ) {
    // A failed plan carries empty row and column lists rather than null, so code that reads Rows
    // or Fields can enumerate them without a null check. Variant is null and all three counts are
    // zero, so a failed plan never reports partial work. The limit is zero unless the caller
    // passes the one that triggered the failure.
    return new TestLibraryQuickRowsReplacePlan( code,
                                           Variant: null,
                                           Rows: Array.Empty<TestLibraryQuickRowInput>(),
                                           Fields: Array.Empty<QuickStyleField>(),
                                           AddedCount: 0,
                                           UpdatedCount: 0,
                                           RemovedCount: 0,
                                           effectiveLimit );
  }
}

/// <summary>
/// Describes the outcome of replacing quick-table rows for one TestLibrary PAR variant.
/// </summary>
public sealed record TestLibraryQuickRowsReplaceResult( TestLibraryVariantCode Code,
                                                   TestCaseVariant? Variant,
                                                   int AddedCount,
                                                   int UpdatedCount,
                                                   int RemovedCount,
                                                   int EffectiveLimit ) {
  /// <summary>
  /// Creates a successful quick-table replace result.
  /// </summary>
  /// <param name="variant">
  /// Variant whose quick table was updated.
  /// </param>
  /// <param name="addedCount">
  /// Number of quick-table rows inserted.
  /// </param>
  /// <param name="updatedCount">
  /// Number of quick-table rows updated.
  /// </param>
  /// <param name="removedCount">
  /// Number of quick-table rows deleted.
  /// </param>
  /// <returns>
  /// Successful quick-table replace result.
  /// </returns>
  public static TestLibraryQuickRowsReplaceResult Succeeded( TestCaseVariant variant,
                                                            int addedCount,
                                                            int updatedCount,
                                                            int removedCount ) {
    // The result record has no IsSuccess property, so callers compare Code with Succeeded
    // themselves. As with the plan, EffectiveLimit stays zero on success, and the counts report
    // rows actually inserted, updated and deleted, which can differ from the counts in the plan.
    return new TestLibraryQuickRowsReplaceResult( TestLibraryVariantCode.Succeeded,
                                             variant,
                                             addedCount,
                                             updatedCount,
                                             removedCount,
                                             EffectiveLimit: 0 );
  }

  /// <summary>
  /// Creates a failed quick-table replace result.
  /// </summary>
  /// <param name="code">
  /// Failure code identifying why the quick-table replace could not complete.
  /// </param>
  /// <param name="effectiveLimit">
  /// Effective row limit applied before preparing quick-table rows.
  /// </param>
  /// <returns>
  /// Failed quick-table replace result.
  /// </returns>
  public static TestLibraryQuickRowsReplaceResult Failed( TestLibraryVariantCode code,
                                                         int effectiveLimit = 0 ) {
    // Variant is null and the counts are zero, so callers must check Code before reading the
    // variant. The limit defaults to zero when the failure did not come from a row limit.
    return new TestLibraryQuickRowsReplaceResult( code,
                                             Variant: null,
                                             AddedCount: 0,
                                             UpdatedCount: 0,
                                             RemovedCount: 0,
                                             effectiveLimit );
  }
}
