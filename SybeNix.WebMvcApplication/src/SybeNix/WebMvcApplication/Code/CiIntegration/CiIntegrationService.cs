/*
 * Runs a test run's Jenkins side for one caller: it resolves the project's enabled connections,
 * reserves and sends a build start, polls its status, then fetches the build's result file and
 * passes it through the automation import's preview and commit. Every public entry first checks
 * access. That means either a run the active user may view, with writes also refused in demo mode,
 * or a stored operation or artifact that matches the project, user ID and hashed actor. An
 * artifact moves from staged bytes with a preview token to a stored JSON receipt after commit, and
 * discarding can empty its bytes.
 */
#nullable enable
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

namespace SybeNix.WebMvcApplication.Code.CiIntegration;

/// <summary>
/// A test run's CI side: starts a build on a Jenkins connection of the project, follows it, and imports the
/// result file of a finished build through the automation import (preview, then commit). Operations and
/// fetched files are kept per caller (user and actor) and are idempotent by their ids.
/// </summary>
public sealed class CiIntegrationService(CiIntegrationStore store, IHttpClientFactory httpClients, DemoAiBudgetOptions demo)
{
    /// <summary>
    /// A staged result file is refused by Preview once this span has passed since it was fetched.
    /// </summary>
    private static readonly TimeSpan ArtifactLifetime = TimeSpan.FromHours(24);
    private readonly AutomationImportWebService imports = new();

    /// <summary>
    /// Each access builds a new transport over a fresh client from the named factory client.
    /// </summary>
    private CiJenkinsTransport Transport => new(httpClients.CreateClient(CiJenkinsTransport.ClientName));

    /// <summary>
    /// The enabled connections the server administration assigned to the project.
    /// </summary>
    public IReadOnlyList<CiProjectConnectionView> ListConnections(Project project, User user, int testRunId)
    {
        // Used only for its check: it throws UnauthorizedAccessException unless the run exists and
        // the user may view it.
        ReadableRun(project, user, testRunId);
        // A connection is listed only when it is both enabled and assigned to this project. The
        // list is ordered by name, ignoring case in the current culture.
        return store.Connections().Where(connection => connection.Settings.Enabled && connection.Settings.ProjectIds.Contains(project.UniqueID))
            .OrderBy(connection => connection.Settings.Name, StringComparer.CurrentCultureIgnoreCase)
            .Select(connection => new CiProjectConnectionView(connection.Settings.Id, connection.Settings.Name, connection.Revision)).ToArray();
    }

    /// <summary>
    /// A missing id and another caller's operation both end in the same
    /// UnauthorizedAccessException.
    /// </summary>
    public CiOperation ReadOperation(Project project, User user, Guid operationId, string actor) => OwnedOperation(project, user, operationId, actor);

    /// <summary>
    /// Queues a build once per operation id. When Jenkins does not confirm the start, the operation is left
    /// as unknown and is never sent again.
    /// </summary>
    public async Task<CiOperation> StartAsync(Project project, User user, Guid connectionId, int testRunId, Guid operationId, string actor, CancellationToken cancellationToken)
    {
        // Demo mode and unreadable runs are refused before anything is reserved or sent.
        EnsureWritable(project, user, testRunId);
        var connection = ProjectConnection(project, connectionId);
        // The operation is reserved in Sending state and keeps the connection revision plus a hash
        // of connection id, revision and run id.
        var (operation, created) = store.Reserve(new CiOperation(operationId, project.UniqueID, testRunId, user.ID, CiIntegrationStore.Hash(actor),
            connectionId, connection.Revision, CiIntegrationStore.Hash($"{connectionId:D}|{connection.Revision}|{testRunId}"), CiOperationState.Sending, DateTime.UtcNow));
        // An id that was already reserved returns the stored operation as it stands, whatever its
        // state, and no second start request goes out.
        if (!created) return operation;
        try
        {
            var queuePath = await Transport.StartAsync(connection, cancellationToken);
            // The queue path Jenkins answered is stored with the move to Queued.
            return store.Transition(operation, operation with { State = CiOperationState.Queued, QueuePath = queuePath });
        }
        catch (Exception exception) when (exception is CiIntegrationException or HttpRequestException or OperationCanceledException)
        {
            // Any of these failures, cancellation included, marks the operation UnknownNoRetry.
            // Because the id stays reserved, a repeat call returns it without sending again.
            store.Transition(operation, operation with
            {
                State = CiOperationState.UnknownNoRetry,
                ErrorCode = (exception as CiIntegrationException)?.Code ?? "StartNotConfirmed"
            });
            // Rethrown so the caller still sees the original failure after the state is recorded.
            throw;
        }
    }

    /// <summary>
    /// Asks Jenkins for the state of a queued or running build; finished operations are returned as stored.
    /// </summary>
    public async Task<CiOperation> RefreshAsync(Project project, User user, Guid operationId, string actor, CancellationToken cancellationToken)
    {
        var operation = OwnedOperation(project, user, operationId, actor);
        // Only Queued and Running are polled. Sending, UnknownNoRetry and finished operations come
        // back unchanged.
        if (operation.State is not (CiOperationState.Queued or CiOperationState.Running)) return operation;
        var connection = ProjectConnection(project, operation.ConnectionId);
        // The connection's current revision must equal the one stored when the build was started.
        if (connection.Revision != operation.ConnectionRevision) throw new CiIntegrationException("ConnectionChanged");
        var (state, buildNumber) = await Transport.StatusAsync(connection, operation, cancellationToken);
        // The store is written only when the state or the build number differs from what is
        // stored.
        return state == operation.State && buildNumber == operation.BuildNumber
            ? operation
            : store.Transition(operation, operation with { State = state, BuildNumber = buildNumber });
    }

    /// <summary>
    /// Fetches the result file of a finished build, keeps it for a day under the import id and previews it.
    /// </summary>
    public async Task<AutomationImportPreview> PreviewArtifactAsync(Project project, User user, Guid connectionId, int testRunId, long buildNumber,
        Guid importId, IReadOnlyList<AutomationImportMapping> mappings, string actor, CancellationToken cancellationToken)
    {
        EnsureWritable(project, user, testRunId);
        // An empty import id is rejected because it keys the staged artifact.
        if (importId == Guid.Empty) throw new CiIntegrationException("InvalidInput");
        var connection = ProjectConnection(project, connectionId);
        var bytes = await Transport.ArtifactAsync(connection, buildNumber, cancellationToken);
        // The file is kept with a hash of its bytes and expires ArtifactLifetime from now.
        var artifact = store.Stage(new CiArtifact(importId, project.UniqueID, testRunId, user.ID, CiIntegrationStore.Hash(actor), connectionId,
            connection.Revision, buildNumber, CiIntegrationStore.Hash(bytes), bytes, DateTime.UtcNow.Add(ArtifactLifetime)));
        return Preview(project, user, artifact, mappings, actor);
    }

    public AutomationImportPreview Repreview(Project project, User user, string token, IReadOnlyList<AutomationImportMapping> mappings, string actor)
    {
        // Ownership is checked through the stored artifact before the import service is called.
        var artifact = ArtifactByToken(project, user, token, actor);
        var preview = imports.Repreview(project, user, token, mappings, actor);
        // The new token is recorded so a later Repreview or Commit with it can find this artifact.
        store.UpdateArtifact(artifact, artifact with { PreviewToken = preview.Token });
        return preview;
    }

    /// <summary>
    /// Imports the previewed file; the outcome is kept as the import's receipt.
    /// </summary>
    public AutomationImportOutcome Commit(Project project, User user, string token, string actor)
    {
        var artifact = ArtifactByToken(project, user, token, actor);
        var outcome = imports.Commit(project, user, token, actor);
        // After the commit the token is cleared, and the outcome is stored as JSON for ReadOutcome
        // to deserialize.
        store.UpdateArtifact(artifact, artifact with { PreviewToken = null, ReceiptJson = JsonSerializer.Serialize(outcome) });
        return outcome;
    }

    /// <summary>
    /// Previews a kept file again, for instance after its preview expired.
    /// </summary>
    public Task<AutomationImportPreview> RetryPreviewAsync(Project project, User user, Guid importId, string actor, CancellationToken cancellationToken)
    {
        var artifact = OwnedArtifact(project, user, importId, actor);
        // An import that already has a receipt is not previewed again.
        if (artifact.ReceiptJson != null) throw new CiIntegrationException("IdempotencyConflict");
        cancellationToken.ThrowIfCancellationRequested();
        // Passes an empty mapping list; Preview still sets UseProjectMappings on the request.
        return Task.FromResult(Preview(project, user, artifact, [], actor));
    }

    public AutomationImportOutcome ReadOutcome(Project project, User user, Guid importId, string actor)
    {
        var artifact = OwnedArtifact(project, user, importId, actor);
        // With no receipt yet there is no outcome, which is reported as ArtifactNotFound.
        return artifact.ReceiptJson is null
            ? throw new CiIntegrationException("ArtifactNotFound")
            : JsonSerializer.Deserialize<AutomationImportOutcome>(artifact.ReceiptJson)!;
    }

    /// <summary>
    /// Drops the kept file; the record stays, so a receipt can still be read.
    /// </summary>
    public void DiscardArtifact(Project project, User user, Guid importId, string actor)
    {
        var artifact = OwnedArtifact(project, user, importId, actor);
        // The store is written only while bytes remain, so a second discard changes nothing, and
        // the receipt is kept.
        if (artifact.Bytes.Length > 0) store.UpdateArtifact(artifact, artifact with { Bytes = [], PreviewToken = null });
    }

    private AutomationImportPreview Preview(Project project, User user, CiArtifact artifact, IReadOnlyList<AutomationImportMapping> mappings, string actor)
    {
        // Discarded (empty) bytes and bytes past their expiry both give ArtifactExpired.
        if (artifact.Bytes.Length == 0 || artifact.ExpiresUtc <= DateTime.UtcNow) throw new CiIntegrationException("ArtifactExpired");
        // The source label is "jenkins:" plus the connection id in D format, and the build number
        // is formatted invariantly, so build 42 gives "42".
        var preview = imports.Preview(project, user, new AutomationImportRequest(artifact.ImportId, artifact.TestRunId,
            CiJenkinsTransport.DecodeArtifact(artifact.Bytes), "jenkins:" + artifact.ConnectionId.ToString("D"),
            artifact.BuildNumber.ToString(System.Globalization.CultureInfo.InvariantCulture), mappings ?? []) { UseProjectMappings = true }, actor);
        store.UpdateArtifact(artifact, artifact with { PreviewToken = preview.Token });
        return preview;
    }

    private void EnsureWritable(Project project, User user, int testRunId)
    {
        // The demo check comes first, so in demo mode even a missing run reports DemoRestricted.
        if (demo.Enabled) throw new CiIntegrationException("DemoRestricted");
        ReadableRun(project, user, testRunId);
    }

    private static void ReadableRun(Project project, User user, int testRunId)
    {
        // Run ids of zero or below count as no run, and no lookup is made.
        var run = testRunId > 0 ? project.TestRunManager.GetTestRunByID(testRunId) : null;
        // A missing run, an inactive user and a run the user may not view all raise the same
        // exception.
        if (run == null || !user.IsActive || !new TestRunTreeController(project, user).CanViewTestRun(run)) throw new UnauthorizedAccessException();
    }

    private CiConnection ProjectConnection(Project project, Guid connectionId)
    {
        var connection = store.Connection(connectionId);
        // An unknown, disabled or unassigned connection all give InvalidConnection.
        return connection != null && connection.Settings.Enabled && connection.Settings.ProjectIds.Contains(project.UniqueID)
            ? connection : throw new CiIntegrationException("InvalidConnection");
    }

    private CiOperation OwnedOperation(Project project, User user, Guid operationId, string actor)
    {
        var operation = store.Operation(operationId);
        // The actor is compared by its hash, together with project and user ID.
        return operation != null && operation.ProjectId == project.UniqueID && operation.UserId == user.ID && operation.IdentityHash == CiIntegrationStore.Hash(actor)
            ? operation : throw new UnauthorizedAccessException();
    }

    private CiArtifact OwnedArtifact(Project project, User user, Guid importId, string actor) =>
        Owned(project, user, store.Artifact(importId), actor);

    /// <summary>
    /// A null or empty token skips the lookup and ends in ArtifactNotFound.
    /// </summary>
    private CiArtifact ArtifactByToken(Project project, User user, string token, string actor) =>
        Owned(project, user, string.IsNullOrEmpty(token) ? null : store.ArtifactByToken(token), actor);

    /// <summary>
    /// A missing artifact gives ArtifactNotFound, while an existing artifact owned by another
    /// caller gives UnauthorizedAccessException.
    /// </summary>
    private static CiArtifact Owned(Project project, User user, CiArtifact? artifact, string actor) =>
        artifact == null ? throw new CiIntegrationException("ArtifactNotFound")
        : artifact.ProjectId == project.UniqueID && artifact.UserId == user.ID && artifact.IdentityHash == CiIntegrationStore.Hash(actor)
            ? artifact : throw new UnauthorizedAccessException();
}
