/*
 * Immutable records for standard lookup results and for source items and units, each paired with a
 * page wrapper.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    public sealed record StandardLookupItem(string Id, string Title);

    /// <summary>
    /// Signals further results with a flag, where the source pages carry a total count.
    /// </summary>
    public sealed record StandardLookupPage(StandardLookupItem[] Items, bool HasMore);

    public sealed record StandardSourceItem(int Id, string Title);

    public sealed record StandardSourceItemPage(StandardSourceItem[] Items, int TotalCount);

    public sealed record StandardSourceUnit(int Id, string Title, string Path);

    public sealed record StandardSourceUnitPage(StandardSourceUnit[] Items, int TotalCount);
}
