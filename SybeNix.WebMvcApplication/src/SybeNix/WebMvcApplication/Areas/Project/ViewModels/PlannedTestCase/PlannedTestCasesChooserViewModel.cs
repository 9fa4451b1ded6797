/*
 * Describes one entry in the download tree view: its check state, display title, parent path,
 * audit fields, the test case and its id, and an optional parent id.
 */
using System;
using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase
{
    /// <summary>Dieses ViewModel wird zum Treeview in Usercontrol Download genutzt</summary>
    public sealed class PlannedTestCasesChooserViewModel
    {
        /// <summary>
        ///     Für Treeview
        /// </summary>
        public Boolean Checked { get; set; }

        /// <summary>
        ///     Für Treeview
        /// </summary>
        public String TitleIntelligent { get; set; }

        public String VisualParentPath { get; set; }

        public DateTime DateCreated { get; set; }

        public String UserCreated { get; set; }

        public DateTime DateModified { get; set; }

        public String UserModified { get; set; }

        /// <summary>
        /// TestCase and the string properties have no initializer and stay null until assigned.
        /// ParentId is nullable too.
        /// </summary>
        public PlannedTestCaseInListViewModel TestCase { get; set; }

        public Int32 TestCaseId { get; set; }

        public Int32? ParentId { get; set; }
    }
}
