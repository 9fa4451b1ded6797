/*
 * Contract for a set of boolean switches covering dialogs, double-click handling, tree contents,
 * information tabs, grid filters and tree multi-select and drag-drop.
 */
namespace SybeNix.Runtime.Code.AppHost.ServiceInterfaces
{
    public interface IPropertyGridProvider
    {
        bool UseSimpleDialogsWhereApplicable { get; set; }
        bool UseIntelligentDoubleClickOnNodes { get; set; }
        bool TreeShowVariants { get; set; }
        bool TreeShowTestTemplateIfAvailable { get; set; }
        bool TreeShowTestRunChildren { get; set; }
        bool TreeShowInactiveItems { get; set; }
        /// <summary>
        /// IUserProjectSettings has no such flag. It carries TreeHideEnvironmentIfOnlyOne instead.
        /// </summary>
        bool TreeShowEnvironment { get; set; }
        bool ShowInformationTabPages { get; set; }
        bool ShowColumnFilterOnTestCaseGrids { get; set; }
        bool MainTabShowGridAsFirstTabIfAvailable { get; set; }
        bool CanOpenDialogsForPlannedItems { get; set; }
        bool CanMultiSelectInMainTree { get; set; }
        bool CanDragDropInMainTree { get; set; }
    }
}
