/*
 * Grid row model for an available test variant value, pairing the variant and value objects with
 * their display texts.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Main.TestUnitsAndCases.TestVariantPresets;

namespace SybeNix.Main.TestUnitsAndCases.TestCaseVariants
{
    public sealed class AvailableTestCaseVariantCombinationModel : IAvailableVariantStuffModel
    {
        public TestVariant RealVariant { get; set; }
        public TestVariantValue RealVariantValue { get; set; }

        public string Variant { get; set; }
        public string Value { get; set; }
    }
}
