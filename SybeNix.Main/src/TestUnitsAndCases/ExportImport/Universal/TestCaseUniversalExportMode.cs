// Warnings about obsolete enum values are disabled in order to give obsolete enum values unique names.
#pragma warning disable 612
namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Universal
{
    /// <summary>
    /// Defines the preferred (active) export-format.
    /// </summary>
    public enum TestCaseUniversalExportMode
    {
        /// <summary>
        /// XLS exportformat.
        /// </summary>
        Xls,

        /// <summary>
        /// XLSX exportformat.
        /// </summary>
        Xlsx,

        /// <summary>
        /// Xml exportformat.
        /// This is the primary export type for the universalExport.
        /// </summary>
        Xml,

        /// <summary>
        /// Csv exportformat.
        /// </summary>
        Csv
    }
}
#pragma warning restore 612
