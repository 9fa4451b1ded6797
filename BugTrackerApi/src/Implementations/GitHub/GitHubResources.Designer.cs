namespace BugTrackerApi.Implementations.GitHub
{
    // Strongly typed access to GitHubResources.resx (only the entries the code names).
    internal static class GitHubResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("BugTrackerAPI.Implementations.GitHub.GitHubResources", typeof(GitHubResources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string InvalidUrl => ResourceManager.GetString("InvalidUrl", Culture);
        internal static string MissingToken => ResourceManager.GetString("MissingToken", Culture);
    }
}
