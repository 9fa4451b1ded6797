/*
 * Nests user, debugging and AI settings under one business logic section.
 */
namespace RuntimeWebMain.Services
{
    public interface IBusinessLogicSettings
    {
        IUserSettings User { get; set; }
        IDebuggingSettings Debugging { get; set; }
        IAiSettings AI { get; set; }
    }
}
