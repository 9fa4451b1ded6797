/*
 * Resolves a secret reference into a string, with each store bound to one AiSecretSourceKind. Each
 * ResolveAsync first honours cancellation, then throws on a null reference or a reference of
 * another source kind before reading anything. The none store yields null, the environment store
 * reads the variable named by Reference, and the Entra store asks a TokenCredential for an access
 * token on every call.
 */
using Azure.Core;
using Azure.Identity;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI;

public sealed class NoneAiSecretStore : IAiTypedSecretStore
{
    public AiSecretSourceKind SourceKind => AiSecretSourceKind.None;

    public Task<string?> ResolveAsync(AiSecretReference reference, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        EnsureSource(reference);
        return Task.FromResult<string?>(null);
    }

    private void EnsureSource(AiSecretReference reference)
    {
        ArgumentNullException.ThrowIfNull(reference);
        if (reference.SourceKind != SourceKind)
        {
            throw new InvalidOperationException("Falscher KI-Secret-Store.");
        }
    }
}

public sealed class EnvironmentAiSecretStore : IAiTypedSecretStore
{
    public AiSecretSourceKind SourceKind => AiSecretSourceKind.EnvironmentVariable;

    public Task<string?> ResolveAsync(AiSecretReference reference, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ArgumentNullException.ThrowIfNull(reference);
        if (reference.SourceKind != SourceKind)
        {
            throw new InvalidOperationException("Falscher KI-Secret-Store.");
        }

        if (string.IsNullOrWhiteSpace(reference.Reference))
        {
            throw new InvalidOperationException("Die Umgebungsvariable für das KI-Secret fehlt.");
        }

        // Returns null when the variable is not set.
        return Task.FromResult<string?>(Environment.GetEnvironmentVariable(reference.Reference));
    }
}

/// <summary>
/// Besitzt die technische Credential- und Tokenanforderung für ein externes
/// KI-Backend. Jedes Token wird bei Bedarf neu angefordert.
/// </summary>
public sealed class AzureEntraAiSecretStore : IAiTypedSecretStore
{
    /// <summary>
    /// A single .default scope for the Cognitive Services resource, built once and reused for every
    /// token request.
    /// </summary>
    private static readonly TokenRequestContext TokenRequest = new(
        ["https://cognitiveservices.azure.com/.default"]);

    private readonly TokenCredential credential;

    public AzureEntraAiSecretStore(TokenCredential? credential = null)
    {
        // When no credential is supplied, DefaultAzureCredential tries its chain but never opens
        // an interactive browser sign-in, so a server process cannot block on a login prompt.
        this.credential = credential ?? new DefaultAzureCredential(new DefaultAzureCredentialOptions
        {
            ExcludeInteractiveBrowserCredential = true,
        });
    }

    public AiSecretSourceKind SourceKind => AiSecretSourceKind.AzureEntraIdentity;

    public async Task<string?> ResolveAsync(AiSecretReference reference, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ArgumentNullException.ThrowIfNull(reference);
        if (reference.SourceKind != SourceKind)
        {
            throw new InvalidOperationException("Falscher KI-Secret-Store.");
        }

        // Nothing is cached in this class: each call awaits GetTokenAsync and returns only the
        // token string, dropping its expiry time.
        var token = await credential.GetTokenAsync(TokenRequest, cancellationToken);
        return token.Token;
    }
}
