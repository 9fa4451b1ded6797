/*
 * Checks and applies edits to a test case's variants. ValidateReplace compares a posted variant
 * list against the stored variants and the project's variant values, then either fails with a code
 * or returns a plan that counts additions, updates and removals. Replace reruns that validation
 * and applies the plan inside a version change scope: it deletes dropped variants, rewrites the
 * changed ones, links value combinations and can seed quick rows for new variants from the
 * primary. SetPrimary and UpdateTexts edit a single variant inside the same kind of scope. Every
 * public editing path first passes the permission check in CanEdit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
   using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

   public sealed class TestLibraryVariantService
   {
      /// <summary>
      /// One static instance serves every service object; this class only uses it for the update
      /// permission check.
      /// </summary>
      private static readonly TestLibraryBasicsService BasicsService = new TestLibraryBasicsService();

      public bool CanEdit(Project project, User user, TestCase testCase) => BasicsService.CanUpdate(project, user, testCase);

      public TestLibraryVariantReplacePlan ValidateReplace(
         Project project,
         User user,
         TestCase testCase,
         IReadOnlyList<TestLibraryVariantInput> variants,
         int selectedVariantId,
         int absoluteLimit = 0)
      {
         // The permission check runs before anything else, so a denied user never gets a
         // variant-specific failure code.
         if (!CanEdit(project, user, testCase)) return TestLibraryVariantReplacePlan.Failed(TestLibraryVariantCode.Denied);
         if (!project.Settings.UseTestVariants) return TestLibraryVariantReplacePlan.Failed(TestLibraryVariantCode.VariantsDisabled);
         variants = variants ?? Array.Empty<TestLibraryVariantInput>();
         int projectLimit = project.Settings.TestVariantCombinationsAddMaximumAmount;
         // Picks the stricter limit when both are positive, otherwise the one that is set. For
         // example, project 10 and absolute 5 give 5; project 0 and absolute 5 give 5; both 0 give
         // 0, and the check below then skips the count limit.
         int limit = projectLimit > 0 && absoluteLimit > 0 ? Math.Min(projectLimit, absoluteLimit) : Math.Max(projectLimit, absoluteLimit);
         if (limit > 0 && variants.Count > limit) return TestLibraryVariantReplacePlan.Failed(TestLibraryVariantCode.TooManyVariants, limit);

         List<TestCaseVariant> existing = testCase.Variants.ToList();
         Dictionary<int, TestCaseVariant> existingById = existing.ToDictionary(item => item.ID);
         // Builds one lookup of every value of every variant group, so posted value IDs from any
         // group can be resolved; two values sharing an ID would make ToDictionary throw.
         Dictionary<int, TestVariantValue> availableValues = project.TestVariantManager.GetAllTestVariants()
            .SelectMany(item => item.Values)
            .ToDictionary(item => item.ID);
         List<TestLibraryNormalizedVariant> normalized = new List<TestLibraryNormalizedVariant>(variants.Count);
         HashSet<string> signatures = new HashSet<string>(StringComparer.Ordinal);
         HashSet<int> postedIds = new HashSet<int>();
         // Primaries are counted across the whole list first, because the loop below needs to know
         // whether any primary was posted at all.
         int postedPrimaryCount = variants.Count(item => item.IsPrimary);
         if (postedPrimaryCount > 1) return TestLibraryVariantReplacePlan.Failed(TestLibraryVariantCode.MultiplePrimaryVariants);

         for (int index = 0; index < variants.Count; index++)
         {
            TestLibraryVariantInput input = variants[index];
            // A missing or non-positive ID marks the entry as a new variant to create.
            int requestedId = input.Id.GetValueOrDefault();
            // Each positive ID must be posted only once and must belong to this test case's stored
            // variants.
            if (requestedId > 0 && (!postedIds.Add(requestedId) || !existingById.ContainsKey(requestedId)))
            {
               // The same test picks the code: an ID that exists can only have failed because it
               // was posted twice.
               return TestLibraryVariantReplacePlan.Failed(existingById.ContainsKey(requestedId)
                  ? TestLibraryVariantCode.DuplicateVariantId
                  : TestLibraryVariantCode.VariantNotFound);
            }
            List<TestVariantValue> values = new List<TestVariantValue>();
            HashSet<int> groupIds = new HashSet<int>();
            // A null value list counts as empty; non-positive IDs are dropped and repeated IDs are
            // collapsed before lookup.
            foreach (int valueId in (input.ValueIds ?? Array.Empty<int>()).Where(valueId => valueId > 0).Distinct())
            {
               if (!availableValues.TryGetValue(valueId, out TestVariantValue value)) return TestLibraryVariantReplacePlan.Failed(TestLibraryVariantCode.ValueNotFound);
               // A variant may hold at most one value from each variant group.
               if (!groupIds.Add(value.TestVariantID)) return TestLibraryVariantReplacePlan.Failed(TestLibraryVariantCode.MultipleValuesPerGroup);
               values.Add(value);
            }
            // Sorting makes the signature independent of the posted order. Values 7 and 3 posted
            // in either order give the same signature, so the same combination is caught as a
            // duplicate.
            values = values.OrderBy(value => value.TestVariant).ThenBy(value => value).ToList();
            string signature = string.Join(",", values.Select(value => value.ID));
            if (!signatures.Add(signature)) return TestLibraryVariantReplacePlan.Failed(TestLibraryVariantCode.DuplicateCombination);
            // If no entry was marked primary, the first posted entry becomes the primary;
            // otherwise each entry keeps its posted flag.
            bool isPrimary = postedPrimaryCount == 0 ? index == 0 : input.IsPrimary;
            normalized.Add(new TestLibraryNormalizedVariant(requestedId > 0 ? requestedId : null, isPrimary, values));
         }

         // Any stored variant whose ID was not posted is scheduled for removal.
         TestCaseVariant[] removedVariants = existing.Where(item => !postedIds.Contains(item.ID)).ToArray();
         if (removedVariants.Length > 0)
         {
            // Removal is refused when a removed variant or its children are referenced by test
            // plans, unless the project settings allow such deletes.
            if (project.TestCaseManager.HasElementOrChildrenTestPlanReferences(new TestCaseVariantCollection(removedVariants)) &&
                !project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences)
            {
               return TestLibraryVariantReplacePlan.Failed(TestLibraryVariantCode.Referenced);
            }
         }

         // The posted position is the target OrderPosition. Only kept variants that differ in
         // primary flag, position or value set count as updated; new entries are counted
         // separately as added.
         int updatedCount = normalized
            .Select((item, index) => new { Item = item, Index = index })
            .Count(entry => entry.Item.Id.HasValue && !Matches(existingById[entry.Item.Id.Value], entry.Item, entry.Index));
         return TestLibraryVariantReplacePlan.Succeeded(normalized, selectedVariantId, normalized.Count(item => !item.Id.HasValue), updatedCount, removedVariants.Length);
      }

      /// <summary>
      /// Value IDs on both sides are compared as sorted sequences, so link order does not matter;
      /// orderPosition is the variant's index in the plan.
      /// </summary>
      internal static bool Matches(TestCaseVariant existing, TestLibraryNormalizedVariant input, int orderPosition)
      {
         return existing.IsPrimary == input.IsPrimary &&
                existing.OrderPosition == orderPosition &&
                existing.TestVariantValues.Select(value => value.ID).OrderBy(id => id).SequenceEqual(input.Values.Select(value => value.ID).OrderBy(id => id));
      }

      /// <summary>
      /// Sets the given variant as the only primary, storing only the variants whose flag actually
      /// changes.
      /// </summary>
      public TestLibraryVariantTextResult SetPrimary(Project project, User user, TestCase testCase, int variantId)
      {
         if (!CanEdit(project, user, testCase)) return TestLibraryVariantTextResult.Failed(TestLibraryVariantCode.Denied);
         TestCaseVariant target = testCase.Variants.FirstOrDefault(item => item.ID == variantId);
         // A variant ID not belonging to this test case fails before any version change scope is
         // opened.
         if (DBObjectBase.IsNullOrEmpty(target)) return TestLibraryVariantTextResult.Failed(TestLibraryVariantCode.VariantNotFound);
         using (TestCaseVersionChangeScope versionScope = TestLibraryVersionChange.Begin(testCase, user))
         {
            foreach (TestCaseVariant item in testCase.Variants)
            {
               bool shouldBePrimary = item.ID == target.ID;
               if (item.IsPrimary == shouldBePrimary) continue;
               item.IsPrimary = shouldBePrimary;
               item.Store();
            }
            // Complete is reached only after all stores succeed; an exception leaves the scope to
            // be disposed without it.
            versionScope?.Complete();
            return TestLibraryVariantTextResult.Succeeded(target);
         }
      }

      /// <summary>
      /// Copies the full Quick grid (all rows and cells) from one variant to another.
      /// </summary>
      public static void CopyQuickRows(TestCaseVariant source, TestCaseVariant destination)
      {
         // Copying a variant onto itself would delete its rows before they could be read.
         if (source.ID == destination.ID) return;
         // Only quick test cases have a grid to copy.
         if (source.TestCase is null || !source.TestCase.IsQuick) return;

         TestCaseManager caseManager = source.Project.TestCaseManager;
         // The destination's rows are deleted first, so the copy replaces its grid instead of
         // adding to it.
         foreach (TestCaseQuickRow existing in destination.QuickRows.ToArray()) existing.Delete();

         foreach (TestCaseQuickRow sourceRow in source.QuickRows)
         {
            TestCaseQuickRow row = caseManager.CreateNewTestCaseQuickRow();
            row.TestCaseVariant = destination;
            row.Variant = destination;
            // The row is stored before its cells are made, because each cell is linked through the
            // row's ID.
            row.Store();
            foreach (TestCaseQuickCell sourceCell in sourceRow.Cells)
            {
               TestCaseQuickCell cell = caseManager.CreateNewTestCaseQuickCell();
               cell.TestCaseQuickRowID = row.ID;
               cell.QuickStyleFieldID = sourceCell.QuickStyleFieldID;
               cell.Value = sourceCell.Value;
               cell.ValueRaw = sourceCell.ValueRaw;
               cell.Store();
            }
         }
      }

      /// <summary>
      /// Validation runs again here, so Replace never acts on a plan built from outdated state.
      /// </summary>
      public TestLibraryVariantReplaceResult Replace(
         Project project,
         User user,
         TestCase testCase,
         IReadOnlyList<TestLibraryVariantInput> variants,
         int selectedVariantId,
         int absoluteLimit = 0)
      {
         TestLibraryVariantReplacePlan plan = ValidateReplace(project, user, testCase, variants, selectedVariantId, absoluteLimit);
         if (!plan.IsSuccess) return TestLibraryVariantReplaceResult.Failed(plan.Code, plan.EffectiveLimit);

         using (TestCaseVersionChangeScope versionScope = TestLibraryVersionChange.Begin(testCase, user))
         {
            List<TestCaseVariant> existing = testCase.Variants.ToList();
            HashSet<int> retainedIds = plan.Variants.Where(item => item.Id.HasValue).Select(item => item.Id.Value).ToHashSet();
            bool copyQuick = project.Settings.CopyQuickTestCaseVariantsFromPrimaryVariant;
            // The template is the primary as it was before this replace, captured before any
            // variant is deleted or re-flagged.
            TestCaseVariant quickTemplate = copyQuick ? testCase.PrimaryVariant : null;
            // Removed variants are deleted before the rest are stored, except a removed quick
            // template, which is deleted after the new variants have copied its rows.
            foreach (TestCaseVariant item in existing.Where(item => !retainedIds.Contains(item.ID) && (DBObjectBase.IsNullOrEmpty(quickTemplate) || item.ID != quickTemplate.ID)))
            {
               item.Delete();
            }

            TestCaseVariant primary = null;
            for (int index = 0; index < plan.Variants.Count; index++)
            {
               TestLibraryNormalizedVariant input = plan.Variants[index];
               bool isCreate = !input.Id.HasValue;
               // First cannot miss here, since validation confirmed that every posted ID is among
               // the stored variants.
               TestCaseVariant variant = isCreate ? project.TestCaseManager.CreateNewTestCaseVariant() : existing.First(item => item.ID == input.Id.Value);
               // Unchanged kept variants are not stored again and their value links stay
               // untouched.
               bool changed = isCreate || !Matches(variant, input, index);
               if (changed)
               {
                  variant.TestCase = testCase;
                  variant.IsPrimary = input.IsPrimary;
                  variant.OrderPosition = index;
                  variant.Store();
                  // All old value links are deleted and the posted set is linked again, instead of
                  // working out a difference.
                  foreach (TestCaseVariantValue oldValue in variant.TestCaseVariantValues.ToArray()) oldValue.Delete();
                  foreach (TestVariantValue value in input.Values)
                  {
                     TestCaseVariantValue link = project.TestCaseManager.CreateNewTestCaseVariantValue();
                     link.TestCaseVariant = variant;
                     link.TestVariantValue = value;
                     link.Store();
                  }
               }

               // Only newly created variants receive the template's quick rows; kept variants keep
               // their own grid.
               if (isCreate && copyQuick && !DBObjectBase.IsNullOrEmpty(quickTemplate) && quickTemplate.ID != variant.ID)
               {
                  CopyQuickRows(quickTemplate, variant);
               }
               // The selected variant wins even if a primary was seen earlier; otherwise the first
               // primary in plan order is returned.
               if (variant.ID == plan.SelectedVariantId || primary is null && variant.IsPrimary) primary = variant;
            }
            // A removed template is deleted only now, after every new variant has copied its rows.
            if (!DBObjectBase.IsNullOrEmpty(quickTemplate) && !retainedIds.Contains(quickTemplate.ID)) quickTemplate.Delete();
            // If neither the selected variant nor a primary was among the plan, the test case's
            // primary or its first variant is returned.
            primary ??= testCase.PrimaryVariant ?? testCase.Variants.FirstOrDefault();
            versionScope?.Complete();
            return TestLibraryVariantReplaceResult.Succeeded(primary, plan.AddedCount, plan.UpdatedCount, plan.RemovedCount);
         }
      }

      /// <summary>
      /// A null text argument leaves that field unchanged; only non-null texts are decoded and
      /// written.
      /// </summary>
      public TestLibraryVariantTextResult UpdateTexts(
         Project project,
         User user,
         TestCase testCase,
         int variantId,
         string? prerequisitesHtml,
         string? testStepsHtml,
         string? expectedResultsHtml)
      {
         if (!CanEdit(project, user, testCase)) return TestLibraryVariantTextResult.Failed(TestLibraryVariantCode.Denied);
         TestCaseVariant variant = ResolveVariant(testCase, variantId);
         if (DBObjectBase.IsNullOrEmpty(variant)) return TestLibraryVariantTextResult.Failed(TestLibraryVariantCode.VariantNotFound);
         using (TestCaseVersionChangeScope versionScope = TestLibraryVersionChange.Begin(testCase, user))
         {
            TestCaseVariant primary = testCase.PrimaryVariant;
            // A variant counts as primary if it has the flag or is the test case's primary; with
            // no primary it is compared with ID 0.
            bool isPrimary = variant.IsPrimary || variant.ID == (primary?.ID ?? 0);
            if (prerequisitesHtml is not null)
               variant.PrerequisitesDescriptionRaw = TestCaseVariantController.SetTextIntelligent(Decode(variant, prerequisitesHtml), isPrimary ? null : primary?.PrerequisitesDescriptionRaw);
            if (testStepsHtml is not null)
               variant.TestStepsDescriptionRaw = TestCaseVariantController.SetTextIntelligent(Decode(variant, testStepsHtml), isPrimary ? null : primary?.TestStepsDescriptionRaw);
            if (expectedResultsHtml is not null)
               variant.ExpectedResultsDescriptionRaw = TestCaseVariantController.SetTextIntelligent(Decode(variant, expectedResultsHtml), isPrimary ? null : primary?.ExpectedResultsDescriptionRaw);
            // The variant is stored even when all three texts were null.
            variant.Store();
            versionScope?.Complete();
            return TestLibraryVariantTextResult.Succeeded(variant);
         }
      }

      /// <summary>
      /// A positive ID that is not found gives null with no fallback; only an ID of zero or less
      /// falls back to the primary, then to the first variant.
      /// </summary>
      public static TestCaseVariant? ResolveVariant(TestCase testCase, int variantId)
      {
         if (variantId > 0) return testCase.Variants.FirstOrDefault(item => item.ID == variantId);
         TestCaseVariant primary = testCase.PrimaryVariant;
         return DBObjectBase.IsNullOrEmpty(primary) ? testCase.Variants.FirstOrDefault() : primary;
      }

      /// <summary>
      /// Posted text arrives HTML-encoded and is decoded before it is stored; its links to the variant's
      /// inline images become the placeholder again.
      /// </summary>
      private static string Decode(DBObjectBase variant, string value) =>
         FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(variant, WebUtility.HtmlDecode(value) ?? string.Empty);
   }
}
