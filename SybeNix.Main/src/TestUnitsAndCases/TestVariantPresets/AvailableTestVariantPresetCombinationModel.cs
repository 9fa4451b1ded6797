/*
 * Describes one available variant value: the real variant and value objects, alongside plain
 * strings named Variant and Value; CartesianHelper groups these models by Variant.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

namespace SybeNix.Main.TestUnitsAndCases.TestVariantPresets;

public sealed class AvailableTestVariantPresetCombinationModel : IAvailableVariantStuffModel
{
    public TestVariant RealVariant { get; set; } = null!;
    public TestVariantValue RealVariantValue { get; set; } = null!;
    public string Variant { get; set; } = null!;
    public string Value { get; set; } = null!;
}
