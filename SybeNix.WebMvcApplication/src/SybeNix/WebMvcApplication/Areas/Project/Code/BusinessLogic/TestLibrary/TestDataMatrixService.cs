/*
 * Lets a user preview and then add test case variants built from combinations of values in the
 * project's global variant groups. GetContext re-reads the user, the test case, the groups and the
 * existing variants, and hashes them into a SHA-256 fingerprint. Preview and CreatePreview build
 * the Cartesian product of the chosen values and mark rows that match existing variants. Apply
 * validates against a fresh context and the caller's fingerprint, locks the test case, reloads it
 * and validates again, then stores only the missing combinations inside mutation and
 * version-change scopes. Combinations are compared through Key, which ignores value order.
 */
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Previews and additively creates every requested combination of the project's global variant groups.
/// </summary>
public sealed class TestDataMatrixService
{
  /// <summary>
  /// Upper limit for the number of combinations that can be previewed or created at once.
  /// </summary>
  public const int MaximumCombinations = 200;

  /// <summary>
  /// Service instance used to check whether the user may edit the test case's variants.
  /// </summary>
  private static readonly TestLibraryVariantService VariantService = new();

  /// <summary>
  /// Checks write access, the expected fingerprint and the selected combinations against a freshly read context.
  /// </summary>
  public TestDataMatrixApplyResult ValidateApply(Project project, User user, TestCase testCase, IReadOnlyList<int[]> selectedCombinations, string expectedFingerprint)
  {
    // A null context (wrong project, inactive user, unsaved or invisible test case) maps to
    // TargetNotFoundOrDenied; write mode also turns a missing edit right into Denied.
    TestDataMatrixContext context = GetContext(project, user, testCase);
    var code = AccessCode(context, true);
    if (code != TestDataMatrixCode.Succeeded)
    {
      return ApplyFailure(code, context);
    }

    // A null or empty fingerprint counts as a conflict, so callers must pass the one from an
    // earlier GetContext. Any change to the hashed data since then, such as the title, settings,
    // groups, variants or quick rows, yields Conflict.
    if (string.IsNullOrEmpty(expectedFingerprint) || !string.Equals(context.Fingerprint, expectedFingerprint, StringComparison.Ordinal))
    {
      return ApplyFailure(TestDataMatrixCode.Conflict, context);
    }

    return ValidateCombinations(context, selectedCombinations);
  }

  /// <summary>
  /// Revalidates a fresh context before acquiring the test-library mutation lock and creating only valid missing combinations.
  /// </summary>
  public TestDataMatrixApplyResult Apply(Project project, User user, TestCase testCase, IReadOnlyList<int[]> selectedCombinations, string expectedFingerprint)
  {
    // The first pass runs without the lock, so invalid requests are rejected before any lock is
    // taken.
    TestDataMatrixApplyResult initialResult = ValidateApply(project, user, testCase, selectedCombinations, expectedFingerprint);
    if (initialResult.Code != TestDataMatrixCode.Succeeded)
    {
      return initialResult;
    }

    // The using declaration releases the lock when the method returns, including on the early
    // returns below.
    using var matrixLock = AcquireMatrixLock(project, testCase);
    if (matrixLock == null)
    {
      // A null guard means a LockException was caught and logged, so it is reported as Conflict
      // with the unlocked context.
      return ApplyFailure(TestDataMatrixCode.Conflict, initialResult.Context);
    }

    using var mutationScope = new TestCaseMutationScope(project);
    // The cache is invalidated and the test case reloaded so that the second validation, now under
    // the lock, reads current data rather than state cached before the lock was held.
    project.DataQuerier.CacheManager?.InvalidateData();
    testCase.Reload();
    TestDataMatrixApplyResult lockedResult = ValidateApply(project, user, testCase, selectedCombinations, expectedFingerprint);
    if (lockedResult.Code != TestDataMatrixCode.Succeeded)
    {
      return lockedResult;
    }
    // Here every selected combination already exists, so nothing is written; the result keeps the
    // primary or first existing variant ID chosen during validation.
    if (lockedResult.AddedCount == 0)
    {
      mutationScope.Complete();
      return lockedResult;
    }

    TestDataMatrixContext lockedContext = lockedResult.Context;
    // Seeded with the keys of existing variants, so Add returns false for a combination that is
    // already present. Duplicates within the selection were already rejected during validation.
    HashSet<string> existingKeys = lockedContext.ExistingVariants.Select(variant => Key(variant.ValueIds)).ToHashSet();
    // The lookup on each value ID below relies on validation having checked every ID against the
    // groups from this same manager.
    Dictionary<int, TestVariantValue> valuesById = project.TestVariantManager.GetAllTestVariants()
      .SelectMany(group => group.Values)
      .ToDictionary(value => value.ID);
    TestCaseVariant primaryVariant = testCase.PrimaryVariant;
    // With no variants, numbering starts at -1 so the first new variant gets position 0; with a
    // maximum of 4, new variants get 5, 6 and so on.
    int nextOrderPosition = lockedContext.ExistingVariants.Count == 0 ? -1 : lockedContext.ExistingVariants.Max(variant => variant.OrderPosition);
    int selectedVariantId = 0;
    using (TestCaseVersionChangeScope changeScope = TestLibraryVersionChange.Begin(testCase, user))
    {
      foreach (int[] combination in selectedCombinations)
      {
        if (!existingKeys.Add(Key(combination)))
        {
          continue;
        }

        TestCaseVariant newVariant = project.TestCaseManager.CreateNewTestCaseVariant();
        newVariant.TestCase = testCase;
        // Only the first variant created on a test case that had no variants becomes primary.
        newVariant.IsPrimary = lockedContext.ExistingVariants.Count == 0 && selectedVariantId == 0;
        newVariant.OrderPosition = ++nextOrderPosition;
        newVariant.Store();
        // Value rows are stored in ascending ID order, whatever order the caller sent.
        foreach (int valueId in combination.OrderBy(id => id))
        {
          TestCaseVariantValue variantValue = project.TestCaseManager.CreateNewTestCaseVariantValue();
          variantValue.TestCaseVariant = newVariant;
          variantValue.TestVariantValue = valuesById[valueId];
          variantValue.Store();
        }
        // Quick rows are copied from the primary variant captured before the loop, and only for
        // quick test cases with the project setting on and a stored primary.
        if (lockedContext.IsQuick && lockedContext.CopyQuickRowsFromPrimary && primaryVariant != null && primaryVariant.ID > 0)
        {
          TestLibraryVariantService.CopyQuickRows(primaryVariant, newVariant);
        }

        // The reported selection is the first variant created in this call.
        if (selectedVariantId == 0)
        {
          selectedVariantId = newVariant.ID;
        }
      }

      // The version-change scope may be null, hence the null-conditional call; Complete runs only
      // after every combination has been stored.
      changeScope?.Complete();
    }

    // The context is rebuilt so the caller gets the new fingerprint and variant list; the counts
    // come from the locked validation.
    TestDataMatrixApplyResult result = lockedResult with { Context = GetContext(project, user, testCase), SelectedVariantId = selectedVariantId };
    mutationScope.Complete();
    return result;
  }

  /// <summary>
  /// Apply-time validation uses only the current argument and loaded metadata, never preview-session state.
  /// </summary>
  private static TestDataMatrixApplyResult ValidateCombinations(TestDataMatrixContext context, IReadOnlyList<int[]> combinations)
  {
    // Rejects each combination list only from its own contents and the context, checking count,
    // values, groups and duplicates.
    if (combinations == null || combinations.Count == 0)
    {
      return ApplyFailure(TestDataMatrixCode.SelectionRequired, context);
    }

    if (combinations.Count > context.MaximumCombinationCount)
    {
      return ApplyFailure(TestDataMatrixCode.CombinationLimitExceeded, context);
    }

    // Maps every value ID to its group ID; a value ID that appeared in two groups would make
    // ToDictionary throw.
    Dictionary<int, int> groupByValue = context.Groups.SelectMany(group => group.Values.Select(value => (value.Id, group.Id))).ToDictionary(value => value.Item1, value => value.Item2);
    var seen = new HashSet<string>(StringComparer.Ordinal);
    string groupKey = null;
    foreach (int[] combination in combinations)
    {
      // A combination is rejected if it is null or empty, longer than the group count, holds an
      // unknown or non-positive ID, takes two values from one group, or repeats an earlier set.
      // [7,3] and [3,7] share the key "3,7", so the second one fails.
      if (combination == null || combination.Length == 0 || combination.Length > MaximumCombinations || combination.Length > context.Groups.Count
        || combination.Any(id => id <= 0 || !groupByValue.ContainsKey(id)) || combination.Select(id => groupByValue[id]).Distinct().Count() != combination.Length
        || !seen.Add(Key(combination)))
      {
        return ApplyFailure(TestDataMatrixCode.InvalidValues, context);
      }
      // All combinations must cover the same set of groups. If the first uses groups 1 and 2, a
      // later one using groups 1 and 3 is rejected, which matches the shape CreatePreview
      // produces.
      string currentGroupKey = Key(combination.Select(id => groupByValue[id]));
      groupKey ??= currentGroupKey;
      if (groupKey != currentGroupKey)
      {
        return ApplyFailure(TestDataMatrixCode.InvalidValues, context);
      }
    }

    var existing = context.ExistingVariants.Select(variant => Key(variant.ValueIds)).ToHashSet();
    // additions counts selected combinations already present, and missingAdditions counts the ones
    // to create. With 5 selected and 2 existing, the counts are 2 and 3.
    int additions = seen.Count(existing.Contains);
    int missingAdditions = seen.Count - additions;
    // The total after creation must stay within the maximum. With a maximum of 200 and 198
    // existing variants, 3 missing combinations exceed it.
    if (missingAdditions > 0 && context.ExistingVariants.Count + missingAdditions > context.MaximumCombinationCount)
    {
      return ApplyFailure(TestDataMatrixCode.CombinationLimitExceeded, context);
    }

    // The variant ID is the primary existing variant, else the first existing one, else 0.
    return new TestDataMatrixApplyResult(TestDataMatrixCode.Succeeded, context, missingAdditions, additions, context.ExistingVariants.FirstOrDefault(variant => variant.IsPrimary)?.Id ?? context.ExistingVariants.FirstOrDefault()?.Id ?? 0);
  }

  private static TestDataMatrixApplyResult ApplyFailure(TestDataMatrixCode code, TestDataMatrixContext context)
  {
    return new TestDataMatrixApplyResult(code, context, 0, 0, 0);
  }

  /// <summary>
  /// Reads the full global pool and existing combinations without reusing any state from a preview session.
  /// </summary>
  public TestDataMatrixContext GetContext(Project project, User user, TestCase testCase)
  {
    // Users or test cases from another project, or not yet stored (ID <= 0), yield null.
    if (user.Project != project || testCase.Project != project || user.ID <= 0 || testCase.ID <= 0)
    {
      return null;
    }

    // The user is re-read by ID so the active flag is current rather than taken from the caller's
    // object.
    User accessUser = project.UserManager.GetUserByID(user.ID);
    if (accessUser == null || !accessUser.IsActive)
    {
      return null;
    }

    TestCase accessTestCase = project.TestCaseManager.GetTestCaseByID(testCase.ID);
    // Only view rights are checked here; the edit right is computed by VariantService.CanEdit and
    // stored in the context for write callers.
    if (accessTestCase == null || accessTestCase.ID <= 0 || !new TestCaseTreeController(project, accessUser).CanViewTestCase(accessTestCase))
    {
      return null;
    }

    // Groups and values use their default ordering, which fixes the group order of the preview
    // product and keeps the fingerprint stable. Null names become empty strings.
    TestDataMatrixGroup[] groups = project.TestVariantManager.GetAllTestVariants().OrderBy(group => group).Select(group => new TestDataMatrixGroup(group.ID, group.Name ?? string.Empty, group.Values.OrderBy(value => value).Select(value => new TestDataMatrixValue(value.ID, value.Name ?? string.Empty)).ToArray())).ToArray();
    // Variants are sorted by order position, then ID, and their value IDs ascending, so the same
    // data always serializes the same way.
    TestCaseVariant[] variants = accessTestCase.Variants.OrderBy(variant => variant.OrderPosition).ThenBy(variant => variant.ID).ToArray();
    TestDataMatrixExistingVariant[] existing = variants.Select(variant => new TestDataMatrixExistingVariant(variant.ID, variant.IsPrimary, variant.OrderPosition, variant.TestVariantValues.Select(value => value.ID).OrderBy(id => id).ToArray())).ToArray();
    int configuredMaximum = project.Settings.TestVariantCombinationsAddMaximumAmount;
    // A configured value above zero is capped at 200, and zero or a negative value falls back to
    // 200. A setting of 50 gives 50; 500 gives 200.
    int maximum = configuredMaximum > 0 ? Math.Min(MaximumCombinations, configuredMaximum) : MaximumCombinations;
    // Covers everything Apply relies on: the test case edit data, the relevant settings, the
    // limit, the groups, and per variant its values, description fields and ordered quick rows and
    // cells.
    var fingerprintSource = new
    {
      Id = accessTestCase.ID,
      UniqueId = accessTestCase.UniqueID,
      Edit = DBObjectEditFingerprint.Create(accessTestCase.Title, accessTestCase.Description, accessTestCase.DescriptionRaw, accessTestCase.DateModified, null, null),
      accessTestCase.IsQuick,
      project.Settings.UseTestVariants,
      project.Settings.CopyQuickTestCaseVariantsFromPrimaryVariant,
      MaximumCombinationCount = maximum,
      Groups = groups,
      Variants = variants.Select((variant, index) => new
      {
        ExistingVariant = existing[index],
        variant.PrerequisitesDescriptionRaw,
        variant.TestStepsDescriptionRaw,
        variant.ExpectedResultsDescriptionRaw,
        QuickRows = variant.QuickRows.OrderBy(row => row.OrderPosition).ThenBy(row => row.ID).Select(row => new { row.ID, row.OrderPosition, Cells = row.Cells.OrderBy(cell => cell.QuickStyleFieldID).Select(cell => new { cell.QuickStyleFieldID, cell.ValueRaw, cell.Value }) })
      })
    };
    // Hashes the UTF-8 JSON with SHA-256 as a hex string; ValidateApply compares it ordinally
    // against a value from this same method.
    string fingerprint = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(fingerprintSource))));
    return new TestDataMatrixContext(accessTestCase.ID, accessTestCase.IsQuick, project.Settings.UseTestVariants, VariantService.CanEdit(project, accessUser, accessTestCase), project.Settings.CopyQuickTestCaseVariantsFromPrimaryVariant, maximum, fingerprint, groups, existing);
  }

  /// <summary>
  /// Context and preview access is side-effect-free. Apply uses the same access result before confirmation and lock acquisition.
  /// </summary>
  public TestDataMatrixPreview Preview(Project project, User user, TestCase testCase, IReadOnlyList<int> valueIds)
  {
    TestDataMatrixContext context = GetContext(project, user, testCase);
    // Read mode only, so users without edit rights can still preview.
    TestDataMatrixCode code = AccessCode(context);
    if (code != TestDataMatrixCode.Succeeded)
    {
      return PreviewFailure(code, context);
    }

    return CreatePreview(context, valueIds);
  }

  /// <summary>
  /// Creates the deterministic Cartesian product of the selected values in project group order and marks
  /// combinations that already correspond to existing variants.
  /// </summary>
  /// <remarks>
  /// Each combination takes one selected value per group. The number of combinations is limited to the
  /// context's maximum combination count.
  /// </remarks>
  public static TestDataMatrixPreview CreatePreview(TestDataMatrixContext context, IReadOnlyList<int> valueIds)
  {
    // Checked again because this public static method can be called with any context.
    TestDataMatrixCode code = AccessCode(context);
    if (code != TestDataMatrixCode.Succeeded)
    {
      return PreviewFailure(code, context);
    }

    if (valueIds == null || valueIds.Count == 0)
    {
      return PreviewFailure(TestDataMatrixCode.SelectionRequired, context);
    }

    // The count of value IDs is limited by the same constant; IDs must be positive and distinct.
    if (valueIds.Count > MaximumCombinations || valueIds.Any(id => id <= 0) || valueIds.Distinct().Count() != valueIds.Count)
    {
      return PreviewFailure(TestDataMatrixCode.InvalidValues, context);
    }

    var selected = valueIds.ToHashSet();
    // Keeps the context's group and value order and drops groups with no selected value. A shorter
    // total means some ID belongs to no group.
    TestDataMatrixValue[][] selectedByGroup = context.Groups.Select(group => group.Values.Where(value => selected.Contains(value.Id)).ToArray()).Where(values => values.Length > 0).ToArray();
    if (selectedByGroup.Sum(values => values.Length) != valueIds.Count)
    {
      return PreviewFailure(TestDataMatrixCode.InvalidValues, context);
    }

    int predictedCount = 1;
    foreach (TestDataMatrixValue[] values in selectedByGroup)
    {
      // Dividing the maximum first avoids int overflow. With a maximum of 200 and group sizes 10,
      // 10 and 3, the count goes 10, then 100, and 100 > 200 / 3 = 66 fails.
      if (predictedCount > context.MaximumCombinationCount / values.Length)
      {
        return PreviewFailure(TestDataMatrixCode.CombinationLimitExceeded, context);
      }
      predictedCount *= values.Length;
    }

    // Starts from one empty combination and multiplies by each group. Groups {1,2} and {5} give
    // [1,5] and [2,5], with IDs in group order.
    List<int[]> combinations = [Array.Empty<int>()];
    foreach (TestDataMatrixValue[] values in selectedByGroup)
    {
      combinations = combinations.SelectMany(combination => values.Select(value => combination.Append(value.Id).ToArray())).ToList();
    }

    TestDataMatrixCombination[] rows = combinations.Select(ids => Describe(context, ids)).ToArray();
    // additions counts rows matching an existing variant; the last argument is the number still to
    // be created.
    int additions = rows.Count(row => row.ExistingVariantId.HasValue);
    return new TestDataMatrixPreview(TestDataMatrixCode.Succeeded, context, rows, predictedCount, additions, predictedCount - additions);
  }

  private static TestDataMatrixCombination Describe(TestDataMatrixContext context, IReadOnlyList<int> ids)
  {
    var values = ids.ToHashSet();
    // Builds "Group: Value" pairs in context order, joined by commas.
    string description = string.Join(", ", context.Groups.SelectMany(group => group.Values.Where(value => values.Contains(value.Id)).Select(value => group.Name + ": " + value.Name)));
    // Key makes the match order-insensitive; each row scans all existing variants.
    TestDataMatrixExistingVariant existing = context.ExistingVariants.FirstOrDefault(variant => Key(variant.ValueIds) == Key(ids));
    return new TestDataMatrixCombination(ids.ToArray(), description, existing?.Id);
  }

  /// <summary>
  /// The checks run in order: a missing context, then disabled variants, then, in write mode only,
  /// the edit right.
  /// </summary>
  private static TestDataMatrixCode AccessCode(TestDataMatrixContext context, bool write = false)
  {
    if (context == null)
    {
      return TestDataMatrixCode.TargetNotFoundOrDenied;
    }

    if (!context.IsEnabled)
    {
      return TestDataMatrixCode.VariantsDisabled;
    }

    if (write && !context.CanEdit)
    {
      return TestDataMatrixCode.Denied;
    }

    return TestDataMatrixCode.Succeeded;
  }

  private static string Key(IEnumerable<int> values)
  {
    // Sorts ascending and joins with commas, so [9,2,5] becomes "2,5,9".
    return string.Join(",", values.OrderBy(id => id));
  }

  private static TestDataMatrixPreview PreviewFailure(TestDataMatrixCode code, TestDataMatrixContext context)
  {
    return new TestDataMatrixPreview(code, context, [], 0, 0, 0);
  }

  /// <summary>
  /// Generated combinations share one test case and must write exclusively. A conflicting lock skips the whole operation.
  /// </summary>
  private static SybeNix.Runtime.Code.BusinessLogic.Locking.LockGuard AcquireMatrixLock(Project project, TestCase testCase)
  {
    try
    {
      // Only LockException is turned into null; other exceptions propagate to the caller, whose
      // using disposes the returned guard.
      return project.LockManager.Lock(testCase);
    }
    catch (SybeNix.Runtime.Code.BusinessLogic.Locking.LockException exception)
    {
      LogCentral.Current.Warn(exception, $"Test data matrix could not lock test case {testCase.ID} for additive variant creation.");
      return null;
    }
  }
}
