/*
 * Holds registration and opt-in switches and nests the API security settings.
 */
namespace RuntimeWebMain.Services
{
    public interface ISecuritySettings
    {
        bool AllowRegisterNewUsers { get; set; }
        bool DisableOptIn { get; set; }
        ISecurityApiSettings Api { get; set; }
    }
}
