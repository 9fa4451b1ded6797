/*
 * Asks to add a test library item under a parent unit with a title; the three constants give the
 * accepted string values for ItemKind.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryCreateRequest
    {
        public const string UnitKind = "unit";
        public const string CaseKind = "case";
        public const string QuickCaseKind = "quick-case";

        /// <summary>
        /// Starts empty, so a request that never sets it matches none of the three kind constants.
        /// </summary>
        public string ItemKind { get; set; } = string.Empty;
        public int ParentUnitId { get; set; }
        public string Title { get; set; } = string.Empty;
    }
}
