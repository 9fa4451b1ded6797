/*
 * Groups user, debugging and AI settings; each starts as a new default instance that its setter
 * can replace.
 */
using RuntimeWebMain.Sys;

namespace RuntimeWebMain.Services;

public sealed class BusinessLogicSettings : IBusinessLogicSettings
{
    public IUserSettings User { get; set; } = new UserSettings();

    public IDebuggingSettings Debugging { get; set; } = new DebuggingSettings();

    public IAiSettings AI { get; set; } = new AiSettings();
}
