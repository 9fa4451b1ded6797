/*
 * Holds a single switch for showing the project path while debugging.
 */
namespace RuntimeWebMain.Services
{
    public interface IDebuggingSettings
    {
        bool ShowProjectPath { get; set; }
    }
}
