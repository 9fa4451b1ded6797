/*
 * Contract for per-user project settings. It repeats the switches of IPropertyGridProvider without
 * TreeShowEnvironment, and adds a tree filter object ID plus a flag that hides the environment
 * when there is only one.
 */
namespace SybeNix.Runtime.Code.AppHost.ServiceInterfaces
{
    public interface IUserProjectSettings
    {
        bool UseSimpleDialogsWhereApplicable { get; set; }
        bool UseIntelligentDoubleClickOnNodes { get; set; }
        bool TreeShowVariants { get; set; }
        bool TreeShowTestTemplateIfAvailable { get; set; }
        bool TreeShowTestRunChildren { get; set; }
        bool TreeShowInactiveItems { get; set; }
        bool ShowInformationTabPages { get; set; }
        bool ShowColumnFilterOnTestCaseGrids { get; set; }
        bool MainTabShowGridAsFirstTabIfAvailable { get; set; }
        bool CanOpenDialogsForPlannedItems { get; set; }
        bool CanMultiSelectInMainTree { get; set; }
        bool CanDragDropInMainTree { get; set; }
        string TreeFilterInformationObjectID { get; set; }
        bool TreeHideEnvironmentIfOnlyOne { get; set; }
    }
}
