namespace RuntimeWebMain.AI;

// Provides access to project AI workflow strings in the current culture.
internal static class WorkflowText
{
    private static readonly System.Resources.ResourceManager Manager = new System.Resources.ResourceManager(typeof(WorkflowText));

    // Resolves the localized value or fails when the localization key is missing.
    internal static string Get(string key)
    {
        return Manager.GetString(key) ?? throw new System.Resources.MissingManifestResourceException(key);
    }
}
