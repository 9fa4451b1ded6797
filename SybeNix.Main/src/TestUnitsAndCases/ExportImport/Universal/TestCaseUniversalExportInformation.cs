/*
 * Carries the inputs for one universal test case export: the project, the test unit and test case
 * whose values are recalculated and exported, the target file path, the output format and the
 * selected columns.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Universal {
	// The program's own Project namespaces would hide the project class here.
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    public class TestCaseUniversalExportInformation {
        public Project SybeNixProject { get; set; }

        public TestUnit ParentTestUnit { get; set; }

        public TestCase TestCase { get; set; }

        public string ExportFilePath { get; set; }

        public TestCaseUniversalExportMode ExportMode { get; set; }

        public TestCaseUniversalExportColumn[] Columns { get; set; }
    }
}
