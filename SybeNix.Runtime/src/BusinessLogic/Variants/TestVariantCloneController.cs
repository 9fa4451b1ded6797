/*
 * Copies a test variant into another project, matching existing destination variants by exact,
 * case-sensitive name. If none matches, a new variant is created from the source, given a reset ID
 * and stored, and then every source value is copied into it. If one matches, the value names are
 * compared ignoring case, and only source values missing from the destination are added.
 * Destination values that the source lacks are kept.
 */
using System;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

namespace SybeNix.Runtime.Code.BusinessLogic.Variants;

public static class TestVariantCloneController
{
    #region Static Methods

    public static void Clone(TestVariant sourceVariant, Project destinationProject)
    {
        var dstVariant = destinationProject.TestVariantManager
            .GetAllTestVariants()
            .FirstOrDefault(v => string.Equals(v.Name, sourceVariant.Name));

        if (dstVariant == null)
        {
            coreCloneFull(sourceVariant, destinationProject);
            return;
        }

        // sync dst values
        var sourceValueNames = sourceVariant.Values.Select(v => v.Name.ToLowerInvariant());
        var dstValueNames = dstVariant.Values.Select(v => v.Name.ToLowerInvariant());
        var s1 = sourceValueNames.ToHashSet();
        // SetEquals ignores order and duplicates; for example, source {A, b} and destination {a,
        // B} compare equal, so nothing is copied.
        if (!s1.SetEquals(dstValueNames))
            cloneSynchronize(sourceVariant, dstVariant);
    }

    private static void coreCloneFull(TestVariant sourceVariant, Project destinationProject)
    {
        var dstVariant = destinationProject.TestVariantManager.CreateNewTestVariant();
        dstVariant.CopyFrom(sourceVariant, AttributeMaterialization.Leave);
        // The ID is reset before Store so the copy does not carry the source's ID;
        // cloneSynchronize then reads this variant's ID to link the new values.
        dstVariant.ResetID();
        dstVariant.Store();
        cloneSynchronize(sourceVariant, dstVariant);
    }

    private static void cloneSynchronize(TestVariant sourceVariant, TestVariant destinationVariant)
    {
        var sourceValues = sourceVariant.Values;
        var dstValues = destinationVariant.Values;

        // add missing dstValues
        foreach (var sourceValue in sourceValues)
        {
            var duplicateDstValue = dstValues.FirstOrDefault(v =>
                string.Equals(sourceValue.Name, v.Name, StringComparison.InvariantCultureIgnoreCase));
            // Values whose names already exist, ignoring case, are skipped, so repeated clones do
            // not duplicate them.
            if (duplicateDstValue == null)
            {
                var dstValue = destinationVariant.Project.TestVariantManager.CreateNewTestVariantValue();
                dstValue.CopyFrom(sourceValue, AttributeMaterialization.Leave);
                dstValue.ResetID();
                dstValue.TestVariantID = destinationVariant.ID;
                dstValue.Store();
            }
        }
    }

    #endregion
}
