namespace BugTrackerApi.Implementations.AzureDevOps
{
    // Strongly typed access to AzureDevOpsResources.resx (only the entries the code names).
    internal static class AzureDevOpsResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("BugTrackerAPI.Implementations.AzureDevOps.AzureDevOpsResources", typeof(AzureDevOpsResources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string MissingToken => ResourceManager.GetString("MissingToken", Culture);
    }
}
