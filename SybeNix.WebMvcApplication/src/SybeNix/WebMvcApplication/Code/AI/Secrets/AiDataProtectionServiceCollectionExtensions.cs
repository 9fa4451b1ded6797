/*
 * Registers ASP.NET Core data protection with a fixed application name, persisting keys as files
 * in a directory that defaults to a DataProtectionKeys subfolder of the admin database folder.
 */
using System.IO;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.DependencyInjection;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Code.AI.Secrets;

public static class AiDataProtectionServiceCollectionExtensions
{
    public static IServiceCollection AddAiDataProtection(this IServiceCollection services, DirectoryInfo? keyDirectoryOverride = null)
    {
        DirectoryInfo keyDirectory = keyDirectoryOverride ?? new DirectoryInfo(Path.Combine(AdminDatabaseStorageHelper.DatabaseFolderPath.FullName, "DataProtectionKeys"));
        // DirectoryInfo.Create does nothing when the folder already exists, so repeated startups
        // are fine; the folder must exist before the key ring writes files there.
        keyDirectory.Create();

        IDataProtectionBuilder builder = services.AddDataProtection()
            .SetApplicationName("SybeNixManagement")
            .PersistKeysToFileSystem(keyDirectory);
        // DPAPI exists on Windows only; elsewhere the key files stay unencrypted at rest.
        if (OperatingSystem.IsWindows())
            builder.ProtectKeysWithDpapi(true);

        // Returns the service collection rather than the builder, so callers cannot chain further
        // data protection settings.
        return services;
    }
}
