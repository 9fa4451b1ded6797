/*
 * Turns user-supplied project paths into folder paths and tests whether one folder lies inside
 * another. NormalizeProjectFolderPath accepts either a folder or a project file and returns the
 * folder. IsSameOrChildPath first resolves both of its arguments to full paths through
 * NormalizeComparablePath, then compares them without regard to letter case.
 */
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    public static class McpProjectPathHelper
    {
        private const string ProjectFileExtension = ".ztproj";

        public static string NormalizeProjectFolderPath(string projectPath)
        {
            if (string.IsNullOrWhiteSpace(projectPath))
            {
                return null;
            }

            // Whitespace is trimmed before quotes, so an input of a quoted path with spaces
            // outside the quotes still loses its quotes. An input made only of quotes ends up
            // empty and gives null.
            string trimmedPath = projectPath.Trim().Trim('"');
            if (string.IsNullOrWhiteSpace(trimmedPath))
            {
                return null;
            }

            // The project extension matches in any letter case, so C:\Work\Demo\Demo.ztproj
            // becomes C:\Work\Demo. A bare file name with no directory gives null instead of an
            // empty folder.
            if (System.IO.Path.GetExtension(trimmedPath).Equals(
                    ProjectFileExtension,
                    System.StringComparison.OrdinalIgnoreCase))
            {
                string directoryPath = System.IO.Path.GetDirectoryName(trimmedPath);
                return string.IsNullOrWhiteSpace(directoryPath) ? null : directoryPath;
            }

            return trimmedPath;
        }

        public static bool IsSameOrChildPath(string folderPath, string parentFolderPath)
        {
            string normalizedFolderPath = NormalizeComparablePath(folderPath);
            string normalizedParentFolderPath = NormalizeComparablePath(parentFolderPath);

            if (string.IsNullOrWhiteSpace(normalizedFolderPath) ||
                string.IsNullOrWhiteSpace(normalizedParentFolderPath))
            {
                return false;
            }

            // The separator appended to the parent stops sibling prefixes from matching:
            // C:\Projects\Demo counts as a child of C:\Projects, but C:\ProjectsOld\Demo does not.
            return normalizedFolderPath.Equals(
                       normalizedParentFolderPath,
                       System.StringComparison.OrdinalIgnoreCase) ||
                   normalizedFolderPath.StartsWith(
                       normalizedParentFolderPath + System.IO.Path.DirectorySeparatorChar,
                       System.StringComparison.OrdinalIgnoreCase);
        }

        private static string NormalizeComparablePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            try
            {
                // Resolving to a full path collapses relative segments such as .. before the
                // prefix test. Trimming trailing separators makes C:\Projects\ and C:\Projects
                // compare equal. Paths that GetFullPath rejects give null, which IsSameOrChildPath
                // treats as no match.
                return System.IO.Path.GetFullPath(path.Trim().Trim('"'))
                    .TrimEnd(
                        System.IO.Path.DirectorySeparatorChar,
                        System.IO.Path.AltDirectorySeparatorChar);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
