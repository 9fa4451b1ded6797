/*
 * Manages protected secret values by reference; it can check, set and delete them but has no
 * member that reads one.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Secrets
{
    public interface IAiProtectedSecretAdministrationStore
    {
        Task<bool> ExistsAsync(string secretReference, CancellationToken cancellationToken);
        Task SetAsync(string secretReference, string secretValue, CancellationToken cancellationToken);
        Task DeleteAsync(string secretReference, CancellationToken cancellationToken);
    }
}
