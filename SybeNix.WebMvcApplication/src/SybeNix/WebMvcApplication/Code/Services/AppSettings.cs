using RuntimeWebMain.Services;
using SybeNix.WebLoginProtection;
using SybeNix.WebMvcApplication.Code.Services;

/// <summary>
/// The web server's settings tree, bound from appsettings.json at start. The instance is the one
/// registered as <see cref="IAppSettings"/>; the static members reach it from code outside
/// dependency injection.
/// </summary>
public sealed class AppSettings : IAppSettings
{
    public static AppSettings Current { get; set; } = new();

    public static IBusinessLogicSettings BusinessLogic => ((IAppSettings)Current).BusinessLogic;

    IInternationalizationSettings IAppSettings.Internationalization { get; set; } = new InternationalizationSettings();
    IAuthenticationSettings IAppSettings.Authentication { get; set; } = new AuthenticationSettings();
    ISmtpSettings IAppSettings.Smtp { get; set; } = new SmtpSettings();
    ISecuritySettings IAppSettings.Security { get; set; } = new SecuritySettings();
    IBusinessLogicSettings IAppSettings.BusinessLogic { get; set; } = new BusinessLogicSettings();
    ICacheSettings IAppSettings.Cache { get; set; } = new CacheSettings();

    public LocalBridgeExtensionSettings LocalBridgeExtension { get; set; } = new();

    public SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas.ExperimentalWebAreaSettings ExperimentalWebAreas { get; set; } = new();

    public LoginProtectionOptions LoginProtection { get; set; } = new();

    /// <summary>
    /// Absolute folder of the sign-in throttle state; null puts it beside the admin database.
    /// </summary>
    public string? LoginProtectionStateDirectory { get; set; }

    /// <summary>
    /// Upper limit of open guest-tester invitations; null leaves it to the licence.
    /// </summary>
    public int? GuestTesterInvitationLimit { get; set; }
}
