/*
 * Report kinds; ReleaseOverview is the only member and the default zero.
 */
namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation
{
    public enum WebLinkedReportKind
    {
        ReleaseOverview,
    }
}
