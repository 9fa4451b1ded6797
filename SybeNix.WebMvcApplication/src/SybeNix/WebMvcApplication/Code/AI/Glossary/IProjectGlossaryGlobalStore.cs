/*
 * Store contract for installation-wide glossary records: list, get by Guid, and save or delete
 * against an expected revision of type long, with the saving actor named; save and delete return
 * result objects.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

namespace SybeNix.WebMvcApplication.Code.AI.Glossary
{
    public interface IProjectGlossaryGlobalStore
    {
        Task<IReadOnlyList<ProjectGlossaryGlobalRecord>> ListAsync(CancellationToken cancellationToken);
        Task<ProjectGlossaryGlobalRecord> GetAsync(Guid id, CancellationToken cancellationToken);
        Task<ProjectGlossaryGlobalSaveResult> SaveAsync(ProjectGlossaryEntry entry, long expectedRevision, string actor, CancellationToken cancellationToken);
        Task<ProjectGlossaryGlobalDeleteResult> DeleteAsync(Guid id, long expectedRevision, CancellationToken cancellationToken);
    }
}
