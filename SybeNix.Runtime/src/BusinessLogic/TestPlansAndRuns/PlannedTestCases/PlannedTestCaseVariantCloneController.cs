/*
 * Copies a test case variant's content into a planned test case variant. It copies the attributes,
 * the steps, prerequisites and expected-results texts (both raw and rendered), the variant value
 * IDs and the primary flag. When no data binding is performed, it also copies the reusable steps
 * and the data binding. Each copied text goes through the local refreshInlineImagesInText, which
 * expands attributes against the source's test case and, unless the text is managed content,
 * copies inline images into the destination. A stored destination whose planned test case has a
 * frozen library definition is left completely untouched.
 */
using RalvenorHtmlEditControl.Code.Html;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public static class PlannedTestCaseVariantCloneController
{
   public static void CopyFrom(PlannedTestCaseVariant destination, TestCaseVariant source, AttributeMaterialization attributeMaterialization)
   {
      TestCaseVariant sourceTestCaseVariant = source;
      // Only a stored destination (ID > 0) with a frozen library definition is skipped; a new
      // destination (ID 0) is always filled even if its planned test case is frozen.
      if (destination.ID > 0 && destination.PlannedTestCase?.HasFrozenLibraryDefinition == true)
         return;

      // Binding applies only to a stored destination outside a template context, so a new variant
      // (ID 0) and template copies take the non-binding branch further down.
      bool shouldPerformDataBinding = destination.ID > 0
         && destination.PlannedTestCase?.IsTemplateContext != true;
      ((IAttributeAware)destination).DeleteAllAttributes();
      AttributeCloneController.CopyAttributesFrom(destination, destination.Project, sourceTestCaseVariant);

      // With binding active, if either side already has managed steps, the destination's steps
      // texts are kept instead of being overwritten from the source.
      bool keepManagedContent = shouldPerformDataBinding
         && (destination.HasManagedTestSteps || sourceTestCaseVariant.HasManagedTestSteps);
      bool keepManagedExpectedResults = shouldPerformDataBinding
         && (destination.HasManagedExpectedResults || sourceTestCaseVariant.HasManagedExpectedResults);
      // Looks only at the source; when it has managed steps or results, managed-content texts are
      // expanded but get no inline image copy.
      bool managed = sourceTestCaseVariant.HasManagedTestSteps || sourceTestCaseVariant.HasManagedExpectedResults;

      if (!keepManagedContent)
      {
         destination.TestCaseTestStepsDescriptionRaw = refreshInlineImagesInText(
            sourceTestCaseVariant.GetEffectiveTestStepsDescriptionRaw(),
            managedContent: true);
         destination.TestCaseTestStepsDescription = refreshInlineImagesInText(
            sourceTestCaseVariant.GetEffectiveTestStepsDescription(),
            managedContent: true);
      }
      // Prerequisites are never kept and never treated as managed content, so they are always
      // overwritten and always get their inline images copied.
      destination.TestCasePrerequisitesDescriptionRaw = refreshInlineImagesInText(sourceTestCaseVariant.GetEffectivePrerequisitesDescriptionRaw());
      destination.TestCasePrerequisitesDescription = refreshInlineImagesInText(sourceTestCaseVariant.GetEffectivePrerequisitesDescription());
      if (!keepManagedExpectedResults)
      {
         destination.TestCaseExpectedResultsDescriptionRaw = refreshInlineImagesInText(
            sourceTestCaseVariant.GetEffectiveExpectedResultsDescriptionRaw(),
            managedContent: true);
         destination.TestCaseExpectedResultsDescription = refreshInlineImagesInText(
            sourceTestCaseVariant.GetEffectiveExpectedResultsDescription(),
            managedContent: true);
      }
      destination.RawTestVariantValueIDs = sourceTestCaseVariant.RawTestVariantValueIDs;
      destination.IsPrimary = sourceTestCaseVariant.IsPrimary;

      if (!shouldPerformDataBinding)
      {
         destination.CopyReusableSteps(sourceTestCaseVariant, attributeMaterialization);
         // The JSON serialize/deserialize round trip gives the destination its own
         // TestDataBindingSnapshot object graph instead of sharing the source's instance.
         destination.DataBinding = Newtonsoft.Json.JsonConvert.DeserializeObject<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData.TestDataBindingSnapshot>(
            Newtonsoft.Json.JsonConvert.SerializeObject(sourceTestCaseVariant.DataBinding));
         destination.DataTextMaterialized = sourceTestCaseVariant.DataTextMaterialized;
         // Runs after DataBinding and DataTextMaterialized have both been assigned from the
         // source.
         destination.RebaseDataBinding();
      }

      // For example, with managedContent true and a source with managed test steps, only
      // attributes are expanded; with either flag false, inline images are also copied with
      // RenameKind.No.
      string refreshInlineImagesInText(string text, bool managedContent = false)
      {
         string expandedText = AttributeRenderer.ExpandAttributes(text, sourceTestCaseVariant.TestCase, attributeMaterialization);
         return managedContent && managed
            ? expandedText
            : InlineImageCopyController.CopyInlineImages(
               sourceTestCaseVariant,
               destination,
               expandedText,
               InlineImageCopyController.RenameKind.No);
      }
   }
}
