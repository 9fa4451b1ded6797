/*
 * Wraps a planned quick row for a view, copying only its ID.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.WebMvcApplication.ViewModels.TestCase
{
    public class QuickRowModel
    {
        public QuickRowModel(PlannedTestCaseQuickRow quickRow)
        {
            // A null quickRow throws a NullReferenceException here.
            ID = quickRow.ID;
        }

        public int ID { get; set; }
    }
}
