using System.IO;
using ZetaShortPaths;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;

/// <summary>
/// The settings of an Excel import that are saved to and loaded from a settings file: which table or named range, which
/// part of it, the name prefix and suffix, and the associations of source and destination fields.
/// </summary>
public class ExcelImportInformationLight
{
    public bool IsRange { get; set; }
    public string SheetRangeName { get; set; }
    public int StartRowIndex { get; set; }
    public int StartColumnIndex { get; set; }
    public int RowCount { get; set; }
    public int ColumnCount { get; set; }
    public bool FirstRowContainsHeader { get; set; }
    public string TestCaseNamePrefix { get; set; }
    public string TestCaseNameSuffix { get; set; }
    public ExcelImportAssociationInformationCollection Associations { get; set; }
}

/// <summary>
/// An import run: the saved settings with the project, the test unit to import into and the source file.
/// </summary>
public class ExcelImportInformation : ExcelImportInformationLight
{
    public SybeNix.Runtime.Code.BusinessLogic.Projects.Project Project { get; set; }
    public TestUnit ParentTestUnit { get; set; }
    public FileInfo SourceFilePath { get; set; }

    /// <summary>
    /// An .xml source is the program's own test case format, not a workbook.
    /// </summary>
    public bool UseNativeXmlFormat => SourceFilePath != null && SourceFilePath.Extension.EqualsNoCase(".xml");
}

public class ExcelImportResult
{
    /// <summary>The test cases made from the source's rows.</summary>
    public int ImportedRowCount { get; set; }

    /// <summary>The values written into them.</summary>
    public int ImportedDataCount { get; set; }
}
