using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects;
#nullable enable
public static class ProjectExtensions
{
    /// <summary>
    /// Gets a hash value that will only change if the project is changed to a different project/ a different project configuration file.
    /// </summary>
    public static int CalculateHash(this Project project)
    {
        // The hash is based only on the base folder's full path, so the same folder always gives
        // the same value.
        return CalculateHash(project.BaseFolderPath.FullName);
    }

    /// <summary>
    /// Gets a hash value that will only change if the project is changed to a different project/ a different project configuration file.
    /// </summary>
    public static int CalculateHash(string projectBaseFolderPath)
    {
        // Uses a stable hash rather than string.GetHashCode, which can differ between processes.
        return SybeNixStringHelper.ComputeStableHashCode(projectBaseFolderPath);
    }

    /// <summary>
    /// Whether the bug tracker settings reuse the users' sign-in names of the project.
    /// </summary>
    internal static bool ReusesProjectCredentials(this Project project)
    {
        return BugTracker.Settings.PropertyGridProvider.ProjectPropertyGridProvider.ReusesProjectCredentials(project);
    }
}
