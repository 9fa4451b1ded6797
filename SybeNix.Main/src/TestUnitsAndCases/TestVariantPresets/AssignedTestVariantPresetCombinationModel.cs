/*
 * Holds one assigned combination: its preset value group and the collection of preset values whose
 * resolved values fill the grid's variant columns.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

namespace SybeNix.Main.TestUnitsAndCases.TestVariantPresets;

public sealed class AssignedTestVariantPresetCombinationModel
{
    // This will hold the actual combination
    public TestVariantPresetValueGroup PresetValueGroup { get; set; } = null!;
    public TestVariantPresetValueCollection PresetValueCollection { get; set; } = null!;

}
