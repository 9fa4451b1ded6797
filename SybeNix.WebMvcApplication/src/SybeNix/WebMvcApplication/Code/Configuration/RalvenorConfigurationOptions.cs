using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.WebMvcApplication.Code.Services.StatusReports;

namespace SybeNix.WebMvcApplication.Code.Configuration;

/// <summary>
/// Options kept in a user's configuration (see <c>UserExtensions.GetUserConfiguration</c>).
/// </summary>
public static class RalvenorConfigurationOptions
{
    private const string StatusReportInputName = "StatusReportInput";

    /// <summary>
    /// The user's saved report settings; a user who saved none gets the defaults of a new report.
    /// </summary>
    public static StatusReportInput LoadStatusReportInput(PersistentDynamicSettings configuration)
        => configuration[StatusReportInputName] is string { Length: > 0 } saved
            ? JsonSerializer.Deserialize<StatusReportInput>(saved) ?? new()
            : new();

    public static void SaveStatusReportInput(PersistentDynamicSettings configuration, StatusReportInput input)
        => configuration[StatusReportInputName] = JsonSerializer.Serialize(input);
}
