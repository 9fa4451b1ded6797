namespace BugTrackerApi.Implementations.GitLab
{
    // Strongly typed access to GitLabResources.resx (only the entries the code names).
    internal static class GitLabResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("BugTrackerAPI.Implementations.GitLab.GitLabResources", typeof(GitLabResources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string MissingToken => ResourceManager.GetString("MissingToken", Culture);
    }
}
