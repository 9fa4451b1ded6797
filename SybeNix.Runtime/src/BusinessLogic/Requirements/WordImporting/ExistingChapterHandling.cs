/*
 * Three ways to treat chapters that already exist; OverwriteExisting is 0.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting
{
    public enum ExistingChapterHandling
    {
        OverwriteExisting,
        SkipExisting,
        IgnoreExisting
    }
}
