/*
 * Decides how the selected GUID lists filter an import: ignored, include-only, or exclude.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.Legacy.UserImport
{
    public enum ActiveDirectoryImportMode
    {
        All,
        IncludeSelected,
        ExcludeSelected
    }
}
