namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel
{
    /// <summary>
    /// Where an imported Excel value comes from.
    /// </summary>
    public enum ExcelImportSourceFieldType
    {
        Field,

        Macro,

        Text,

        // The names the import controller uses: a field is a column of the table; a text is used as written, its
        // placeholders expanded, as a formula.
        [System.ComponentModel.Browsable(false)] ColumnName = Field,
        [System.ComponentModel.Browsable(false)] ExcelFormula = Text
    }
}
