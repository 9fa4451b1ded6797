/*
 * Declares one read-only string property for the application base folder path.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;

namespace RuntimeWebMain.Services
{
    public interface IAppEnvironment
    {
        string AppBaseFolderPath { get; }
    }
}
