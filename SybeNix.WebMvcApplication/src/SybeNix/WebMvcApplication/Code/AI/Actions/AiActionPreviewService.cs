/*
 * Defines the lifecycle states of an AI action preview and the persistence contract for preview
 * records, which are found by token or by idempotency index.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI;
using System.Security.Cryptography;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    /// <summary>
    /// Prepared is 0, so a default state is Prepared.
    /// </summary>
    public enum AiActionPreviewState { Prepared, Committing, Committed, Failed }

    public interface IAiActionPreviewPersistence
    {
        AiActionPreviewPersistenceRecord FindByToken(string token);
        AiActionPreviewPersistenceRecord FindByIdempotencyIndex(string idempotencyIndex);
        bool TryInsert(AiActionPreviewPersistenceRecord record);
        /// <summary>
        /// Returns whether the commit began; like the other writes it takes the modification time
        /// from the caller rather than a clock.
        /// </summary>
        bool TryBeginCommit(string token, DateTimeOffset modifiedAtUtc);
        void MarkCommitted(string token, JObject result, DateTimeOffset modifiedAtUtc);
        void MarkFailed(string token, DateTimeOffset modifiedAtUtc);
        void DeleteExpired(DateTimeOffset nowUtc);
    }
}
