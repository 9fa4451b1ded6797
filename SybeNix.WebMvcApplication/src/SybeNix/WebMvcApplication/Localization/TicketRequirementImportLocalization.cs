using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

public static class TicketRequirementImportLocalization
{
    /// <summary>
    /// A separate catalogue, not reached through a generated designer class.
    /// </summary>
    private static readonly ResourceManager Text =
        new(
            "SybeNix.WebMvcApplication.Localization.TicketRequirementImportRes",
            typeof(TicketRequirementImportLocalization).Assembly);

    /// <summary>
    /// Maps source identifiers to display names; unknown names pass through unchanged and null
    /// becomes an empty string.
    /// </summary>
    public static string SourceName(string? name) => name switch
    {
        "JiraRest" => "Jira",
        "AzureDevOps" => "Azure DevOps",
        _ => name ?? string.Empty
    };
    /// <summary>
    /// Gets a string from the ticket requirement import resource catalogue.
    /// </summary>
    /// <param name="key">Resource key.</param>
    /// <returns>Localized text for the selected UI culture.</returns>
    public static string Get(string key) =>
        Text.GetString(
            key,
            System.Globalization.CultureInfo.CurrentUICulture)
        ?? throw new MissingManifestResourceException(key);
}
