using SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

namespace SybeNix.WebMvcApplication.Code.Services.VendorImports;

internal sealed partial class VendorImportJobWorker
{
    /// <summary>
    /// Runs one claimed job as its owner on a project loaded for maintenance. A stop sends the job
    /// back to the queue; an import error ends it with that error's code.
    /// </summary>
    private async Task Process(VendorImportJob job, CancellationToken token)
    {
        try
        {
            await Task.Run(() =>
            {
                using FullLoadedProjectInfo loaded = FullProjectLoader.GetForScheduledMaintenance(job.ProjectId, manager);
                var project = loaded.Project ?? throw new VendorMigrationException("ProjectUnavailable");
                var user = project.UserManager.GetUserByID(job.UserId);
                if (user == null || !string.Equals(user.UniqueID.ToString("D"), job.UserUniqueId, StringComparison.OrdinalIgnoreCase))
                    throw new VendorMigrationException("Forbidden");
                loaded.TrySetCurrentUser(user);
                ApplyPending(store, job, project, user, token);
            }, token);
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            store.FinishInterrupted(job.Id);
            throw;
        }
        catch (VendorMigrationException exception)
        {
            store.FinishInterrupted(job.Id, exception.Code);
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Vendor import job {JobId} failed.", job.Id);
            store.FinishInterrupted(job.Id, "Failed");
        }
    }
}
