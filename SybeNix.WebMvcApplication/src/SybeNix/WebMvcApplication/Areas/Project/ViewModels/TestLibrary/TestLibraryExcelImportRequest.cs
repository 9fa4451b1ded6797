/*
 * Describes an Excel import: Token, a worksheet or named range, the cell block to read, column
 * mappings, title affixes, dynamic field creation and a quick grouping column.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryExcelImportRequest
    {
        public string Token { get; set; } = string.Empty;
        public string WorksheetName { get; set; } = string.Empty;
        public string NamedRangeName { get; set; } = string.Empty;
        /// <summary>
        /// By default the block starts at row 1 and column 1, with the first row treated as a
        /// header; RowCount and ColumnCount default to 0.
        /// </summary>
        public bool FirstRowContainsHeader { get; set; } = true;
        public int FirstRowNumber { get; set; } = 1;
        public int RowCount { get; set; }
        public int FirstColumnNumber { get; set; } = 1;
        public int ColumnCount { get; set; }
        public List<TestLibraryExcelImportMappingRequest> Mappings { get; set; } = new();
        public string TitlePrefix { get; set; } = string.Empty;
        public string TitleSuffix { get; set; } = string.Empty;
        public bool CreateDynamicAttributeFields { get; set; }
        public string QuickGroupColumn { get; set; } = string.Empty;
    }
}
