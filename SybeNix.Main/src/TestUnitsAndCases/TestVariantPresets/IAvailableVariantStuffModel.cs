namespace SybeNix.Main.TestUnitsAndCases.TestVariantPresets
{
    /// <summary>
    /// To connet the pannel to the edit dialog, just base some pannel on each IAvailableVariantStuffModel we got
    /// to get access to the really available variant stuff in the windows.
    /// </summary>
    public interface IAvailableVariantStuffModel
    {
        /// <summary>
        /// The name of the variant.
        /// </summary>
        string Variant { get; }
        /// <summary>
        /// The value given to the variant.
        /// </summary>
        string Value { get; }
    }
}
