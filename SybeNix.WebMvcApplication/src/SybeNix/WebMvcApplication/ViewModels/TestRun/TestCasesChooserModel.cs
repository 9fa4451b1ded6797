/*
 * One row in a test case picker: a checked flag, the planned test case with its ID and optional
 * parent ID, its title and path, and who created and last changed it, and when.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.WebMvcApplication.ViewModels.TestRun
{
    public class TestCasesChooserModel
    {
        public bool Checked { get; set; }
        public string TitleIntelligent { get; set; }
        public string VisualParentPath { get; set; }
        public DateTime DateCreated { get; set; }
        public string UserCreated { get; set; }
        public DateTime DateModified { get; set; }
        public string UserModified { get; set; }
        public PlannedTestCase TestCase { get; set; }
        public int TestCaseId { get; set; }
        public int? ParentId { get; set; }
    }
}
