using System.Data;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation
{
    /// <summary>
    /// The report menu of one kind of tree item: the templates of its folder, merged with the item's
    /// row (its name, result and attributes) and, where the item holds planned variants, one row per
    /// variant result.
    /// </summary>
    public abstract class ReportingResultTreeItemPopupMenusInformationBase : ReportingTreeItemPopupMenusInformationBase
    {
        protected ReportingResultTreeItemPopupMenusInformationBase(TreeItemHolderBasePopupMenu popupMenu, string relativeFolderPath) : base(popupMenu)
        {
            FetchAndAddAllTemplateFiles(relativeFolderPath);
        }

        protected override DataTable GetMailMergeExecuteTable()
            => Item is IReportingResultContainerAware container
                ? new ReportingResultController(Item.Project).CoreGetMailMergeExecuteTable(container)
                : null;

        protected override DataTable GetMailMergeExecuteWithRegionsTable()
            => Item is IPlannedTestCaseVariantsDeepProvider variants && Item is IVisualPathProvider path
                ? new ReportingResultController(Item.Project).CoreGetMailMergeExecuteWithRegionsTable(
                    variants.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = false }), path)
                : null;
    }
}
