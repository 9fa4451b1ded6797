namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
   using System.Collections.Generic;

   /// <summary>Describes one matrix value column.</summary>
   /// <param name="Id">Identifier of the selected value.</param>
   /// <param name="Name">Display name of the selected value.</param>
   public sealed record TestDataMatrixValue(
      int Id,
      string Name);

   /// <summary>Describes one variable group of the test-data matrix.</summary>
   /// <param name="Id">Identifier of the variable.</param>
   /// <param name="Name">Display name of the variable.</param>
   /// <param name="Values">Values assigned to the variable.</param>
   public sealed record TestDataMatrixGroup(
      int Id,
      string Name,
      IReadOnlyList<TestDataMatrixValue> Values);

   /// <summary>Represents one currently persisted variant without its parameter rows.</summary>
   /// <param name="Id">Identifier of the existing variant.</param>
   /// <param name="IsPrimary">Indicates whether the variant is the primary one.</param>
   /// <param name="OrderPosition">Persisted order position.</param>
   /// <param name="ValueIds">Selected value identifiers in variable order.</param>
   public sealed record TestDataMatrixExistingVariant(
      int Id,
      bool IsPrimary,
      int OrderPosition,
      IReadOnlyList<int> ValueIds);

   /// <summary>Represents one matrix row, existing or suggested.</summary>
   /// <param name="ValueIds">Selected value identifiers in variable order.</param>
   /// <param name="Caption">Row caption.</param>
   /// <param name="ExistingVariantId">Existing variant identifier, null when the row is a suggestion.</param>
   public sealed record TestDataMatrixCombination(
      IReadOnlyList<int> ValueIds,
      string Caption,
      int? ExistingVariantId);

   /// <summary>Carries all data needed for one matrix rendering or operation.</summary>
   /// <param name="TestCaseId">Test case identifier.</param>
   /// <param name="IsQuick">Indicates quick-row mode.</param>
   /// <param name="IsEnabled">Indicates whether matrix mode is enabled.</param>
   /// <param name="CanEdit">Indicates whether editing is permitted.</param>
   /// <param name="CopyQuickRowsFromPrimary">Copy-default flag of the selected mode.</param>
   /// <param name="MaximumCombinationCount">Configured combination limit.</param>
   /// <param name="Fingerprint">Stable fingerprint of groups and existing variants.</param>
   /// <param name="Groups">All variable groups with their values in order.</param>
   /// <param name="ExistingVariants">Currently persisted variants in package order.</param>
   public sealed record TestDataMatrixContext(
      int TestCaseId,
      bool IsQuick,
      bool IsEnabled,
      bool CanEdit,
      bool CopyQuickRowsFromPrimary,
      int MaximumCombinationCount,
      string Fingerprint,
      IReadOnlyList<TestDataMatrixGroup> Groups,
      IReadOnlyList<TestDataMatrixExistingVariant> ExistingVariants);
}
