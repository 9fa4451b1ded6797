/*
 * Resolves a secret reference to its string value asynchronously; IAiTypedSecretStore extends this
 * with a source kind.
 */
#nullable disable

using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI;

public interface IAiSecretStore {
    Task<string> ResolveAsync(AiSecretReference reference, CancellationToken cancellationToken);
}
