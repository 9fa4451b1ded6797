/*
 * Synchronous store contract for attachments to AI actions: one call creates a ticket from bytes,
 * and two take a reference id, a consumption id, the request context and the current time.
 */
using Microsoft.Data.Sqlite;
using RuntimeWebMain.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    public interface IAiActionAttachmentStore
    {
        AiActionAttachmentTicket CreateForAction(string fileName,string mimeType,ReadOnlyMemory<byte> content,AiRequestContext context,DateTime createdUtc,DateTime expiresUtc);
        AiActionAttachmentContent InspectForAction(string referenceId,Guid consumptionId,AiRequestContext context,DateTime nowUtc);
        AiActionAttachmentContent ConsumeForAction(string referenceId,Guid consumptionId,AiRequestContext context,DateTime nowUtc);
    }
}
