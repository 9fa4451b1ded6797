/*
 * For each Variant group, multiplies in the group size plus one: groups of 2 and 3 give 3 × 4 =
 * 12, an empty list gives 1, and totals reaching int.MaxValue are capped there.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

namespace SybeNix.Main.TestUnitsAndCases.TestVariantPresets;

internal static class CartesianHelper
{
    internal static int DoCalculateMaxCartesianProduct(List<IAvailableVariantStuffModel> all)
    {
        long calculated = 1;
        foreach (var group in all.GroupBy(value => value.Variant))
        {
            calculated *= group.Count() + 1;
            if (calculated >= int.MaxValue) return int.MaxValue;
        }

        return (int)calculated;
    }
}
