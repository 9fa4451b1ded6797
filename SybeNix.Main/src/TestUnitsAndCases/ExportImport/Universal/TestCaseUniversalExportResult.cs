/*
 * Reports an export's outcome: the written file and the count of rows written.
 */
using System.IO;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Universal {
    public class TestCaseUniversalExportResult {
        public FileInfo ExportedToFilePath { get; set; }

        public int NumberOfExportedTestCases { get; set; }
    }
}
