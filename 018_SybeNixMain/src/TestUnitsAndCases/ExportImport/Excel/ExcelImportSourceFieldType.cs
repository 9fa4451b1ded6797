namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel
{
    /// <summary>
    /// Where an imported Excel value comes from.
    /// </summary>
    public enum ExcelImportSourceFieldType
    {
        Field,

        Macro,

        Text
    }
}
