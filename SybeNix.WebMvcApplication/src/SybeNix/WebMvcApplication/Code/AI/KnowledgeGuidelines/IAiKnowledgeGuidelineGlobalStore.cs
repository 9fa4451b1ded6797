/*
 * Store contract for installation-wide AI knowledge guidelines: list, get by Guid, and save or
 * delete against an expected revision of type long, with the saving actor; save and delete return
 * result objects.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace SybeNix.WebMvcApplication.Code.AI.KnowledgeGuidelines
{
    public interface IAiKnowledgeGuidelineGlobalStore
    {
        Task<IReadOnlyList<AiKnowledgeGuidelineGlobalRecord>> ListAsync(CancellationToken cancellationToken);
        Task<AiKnowledgeGuidelineGlobalRecord> GetAsync(Guid id, CancellationToken cancellationToken);
        Task<AiKnowledgeGuidelineGlobalSaveResult> SaveAsync(SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines.AiKnowledgeGuideline guideline, long expectedRevision, string actor, CancellationToken cancellationToken);
        Task<AiKnowledgeGuidelineGlobalDeleteResult> DeleteAsync(Guid id, long expectedRevision, CancellationToken cancellationToken);
    }
}
