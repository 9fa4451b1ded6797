/*
 * Records quality-lens results as snapshots keyed by lens, project and user, and serves them back
 * as a timeline and as pairwise diffs. Each public entry point first resolves a scope: unless
 * bypassed, it checks AI access for the calling surface, then loads the lens definition the user
 * may reach, and it returns null rather than throwing when either step fails. A capture hashes the
 * scope and idempotency key into a trigger hash and returns an already stored snapshot for that
 * hash if there is one. Otherwise it refreshes the lens, stores a new snapshot with an access
 * fingerprint and hashed evidence sources, and rebuilds the timeline. Timeline and diff
 * construction are handed to QualityFlightDiffBuilder.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.QualityLenses;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Access;

namespace SybeNix.WebMvcApplication.Code.AI.QualityLenses;

public sealed class QualityFlightRecorderService
{
    private readonly AiAccessEvaluator _accessEvaluator;
    private readonly IQualityLensStore _qualityLensStore;
    private readonly IQualityFlightRecorderStore _recorderStore;
    private readonly QualityLensExecutionService _qualityLensExecution;

    public QualityFlightRecorderService(
        AiAccessEvaluator accessEvaluator,
        IQualityLensStore qualityLensStore,
        IQualityFlightRecorderStore recorderStore,
        QualityLensExecutionService qualityLensExecution)
    {
        _accessEvaluator = accessEvaluator;
        _qualityLensStore = qualityLensStore;
        _recorderStore = recorderStore;
        _qualityLensExecution = qualityLensExecution;
    }

    /// <summary>
    /// Returns null when the scope cannot be resolved or the lens refresh yields nothing. Invalid
    /// triggers or keys throw ArgumentException before any store or access work. Reusing a key with
    /// a different trigger throws InvalidOperationException.
    /// </summary>
    public async Task<QualityFlightCaptureResult?> CaptureAsync(
        QualityFlightCaptureRequest request,
        Project project,
        User user,
        AiCapabilitySurface surface,
        CancellationToken cancellationToken,
        bool bypassAiAccess = false)
    {
        ArgumentNullException.ThrowIfNull(request);
        ValidateTrigger(request.Trigger);
        ValidateIdempotencyKey(request.IdempotencyKey);

        // Validation runs before this, so malformed requests fail even for callers who would be
        // denied access.
        var scope = await ResolveScopeAsync(request.LensId, project, user, surface, cancellationToken, bypassAiAccess);
        if (scope is null)
            return null;

        // The trigger itself is not part of the hash, so the same key sent with a different
        // trigger lands on the same hash and is rejected below. The key is trimmed, so "abc" and "
        // abc " collide. "N" renders the lens id as 32 hex digits without hyphens.
        var triggerHash = Hash(string.Join(
            "\\n",
            "quality-flight-recorder/v1",
            scope.ProjectReference,
            scope.UserReference,
            request.LensId.ToString("N"),
            request.IdempotencyKey.Trim()));
        var existing = _recorderStore.GetByTrigger(
            request.LensId,
            scope.ProjectReference,
            scope.UserReference,
            triggerHash);
        if (existing is not null)
        {
            // The trigger is compared with != so that a replayed key must come with the same
            // trigger it was first stored with.
            if (existing.Trigger != request.Trigger)
                throw new InvalidOperationException("The idempotency key is already bound to another quality-flight trigger.");

            // The timeline is rebuilt at read time, and Single throws if the stored snapshot is
            // not among its entries. The final true marks the result as an idempotent replay.
            var cachedTimeline = BuildTimeline(scope, user);
            return new QualityFlightCaptureResult(
                cachedTimeline.Entries.Single(entry => entry.SnapshotId == existing.SnapshotId),
                cachedTimeline,
                true);
        }

        // Refresh runs only when nothing is stored for this trigger hash. It receives the same
        // surface and bypass flag, so it may apply its own access decision.
        var result = await _qualityLensExecution.RefreshAsync(
            request.LensId,
            project,
            user,
            surface,
            cancellationToken,
            bypassAiAccess);
        if (result is null)
            return null;

        // Holds the new id, the format tag, the lens version, the trigger, the UTC capture time,
        // the lens output, the capturing user's access fingerprint and the sorted distinct source
        // hashes.
        var snapshot = new QualityFlightSnapshot(
            Guid.NewGuid(),
            "quality-flight-recorder/v1",
            request.LensId,
            result.Definition.VersionId,
            request.Trigger,
            DateTime.UtcNow,
            result.Snapshot,
            QualityFlightAccessFingerprint.Create(user),
            SourceHashes(result.Evidence));
        // CreateOrGet can return a different snapshot if another capture stored the same trigger
        // hash after the lookup above. A different id with the same trigger is reported as a
        // replay, while a different trigger throws.
        var stored = _recorderStore.CreateOrGet(
            snapshot,
            scope.ProjectReference,
            scope.UserReference,
            triggerHash);
        if (stored.SnapshotId != snapshot.SnapshotId && stored.Trigger != request.Trigger)
            throw new InvalidOperationException("The idempotency key is already bound to another quality-flight trigger.");
        var timeline = BuildTimeline(scope, user);
        return new QualityFlightCaptureResult(
            timeline.Entries.Single(entry => entry.SnapshotId == stored.SnapshotId),
            timeline,
            stored.SnapshotId != snapshot.SnapshotId);
    }

    /// <summary>
    /// Returns null when the lens id is empty, access is denied or the lens is not accessible to
    /// this user in this project.
    /// </summary>
    public async Task<QualityFlightTimeline?> GetTimelineAsync(
        Guid lensId,
        Project project,
        User user,
        AiCapabilitySurface surface,
        CancellationToken cancellationToken,
        bool bypassAiAccess = false)
    {
        var scope = await ResolveScopeAsync(lensId, project, user, surface, cancellationToken, bypassAiAccess);
        return scope is null ? null : BuildTimeline(scope, user);
    }

    /// <summary>
    /// Returns null when the timeline is unavailable or does not contain the id. SingleOrDefault
    /// would throw if the id appeared twice.
    /// </summary>
    public async Task<QualityFlightTimelineEntry?> GetSnapshotAsync(
        Guid lensId,
        Guid snapshotId,
        Project project,
        User user,
        AiCapabilitySurface surface,
        CancellationToken cancellationToken,
        bool bypassAiAccess = false)
    {
        var timeline = await GetTimelineAsync(
            lensId,
            project,
            user,
            surface,
            cancellationToken,
            bypassAiAccess);
        return timeline?.Entries.SingleOrDefault(entry => entry.SnapshotId == snapshotId);
    }

    /// <summary>
    /// Returns null if the timeline or either snapshot cannot be found. Both ids must be visible in
    /// the caller's current timeline before any stored details are read.
    /// </summary>
    public async Task<QualityFlightDiff?> CompareAsync(
        Guid lensId,
        Guid previousSnapshotId,
        Guid currentSnapshotId,
        Project project,
        User user,
        AiCapabilitySurface surface,
        CancellationToken cancellationToken,
        bool bypassAiAccess = false)
    {
        var timeline = await GetTimelineAsync(
            lensId,
            project,
            user,
            surface,
            cancellationToken,
            bypassAiAccess);
        if (timeline is null)
            return null;

        var previous = timeline.Entries.SingleOrDefault(entry => entry.SnapshotId == previousSnapshotId);
        var current = timeline.Entries.SingleOrDefault(entry => entry.SnapshotId == currentSnapshotId);
        if (previous is null || current is null)
            return null;

        // A visible current capture is not enough to reveal a previous step's
        // semantic deltas.
        if (!previous.HistoricalDetailsVisible || !current.HistoricalDetailsVisible)
            return new QualityFlightDiff(
                QualityFlightDiffKind.AccessContextChanged,
                previousSnapshotId,
                currentSnapshotId,
                null,
                null,
                null,
                0,
                Array.Empty<QualityFlightStepDiff>());

        // The raw snapshots are reloaded because diffing needs the stored records, not the
        // timeline entries. The references are built the same way as in ResolveScopeAsync.
        var snapshots = _recorderStore.List(
            lensId,
            project.UniqueIDAsString,
            user.ID.ToString(CultureInfo.InvariantCulture));
        return QualityFlightDiffBuilder.Compare(
            snapshots.Single(snapshot => snapshot.SnapshotId == previousSnapshotId),
            snapshots.Single(snapshot => snapshot.SnapshotId == currentSnapshotId),
            true);
    }

    /// <summary>
    /// The fingerprint is computed at read time, so it reflects the user's present groups and
    /// permissions rather than those at capture.
    /// </summary>
    private QualityFlightTimeline BuildTimeline(QualityFlightScope scope, User user)
    {
        var snapshots = _recorderStore.List(
            scope.Definition.LensId,
            scope.ProjectReference,
            scope.UserReference);
        return QualityFlightDiffBuilder.BuildTimeline(
            scope.Definition.LensId,
            snapshots,
            QualityFlightAccessFingerprint.Create(user));
    }

    /// <summary>
    /// Null project or user throws. An empty lens id returns null before any access evaluation. The
    /// AutonomousOrchestration surface is checked as autonomous execution, and every other surface
    /// is checked as chat.
    /// </summary>
    private async Task<QualityFlightScope?> ResolveScopeAsync(
        Guid lensId,
        Project project,
        User user,
        AiCapabilitySurface surface,
        CancellationToken cancellationToken,
        bool bypassAiAccess)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);
        if (lensId == Guid.Empty)
            return null;

        if (!bypassAiAccess)
        {
            var action = surface == AiCapabilitySurface.AutonomousOrchestration
                ? AiAccessAction.EvaluateAutonomousExecution
                : AiAccessAction.Chat;
            var access = await _accessEvaluator.EvaluateAsync(
                project,
                user,
                action,
                true,
                cancellationToken);
            if (!access.IsAllowed)
                return null;
        }

        var projectReference = project.UniqueIDAsString;
        var userReference = user.ID.ToString(CultureInfo.InvariantCulture);
        // The definition must be accessible to this user reference within the project, not merely
        // exist.
        var definition = _qualityLensStore.GetAccessible(lensId, projectReference, userReference);
        return definition is null ? null : new QualityFlightScope(definition, projectReference, userReference);
    }

    /// <summary>
    /// Each source is hashed from its kind and object reference, duplicates collapse, and ordinal
    /// sorting makes the list independent of evidence order. For example, sources in order B, A, B
    /// yield two hashes in a fixed sequence.
    /// </summary>
    private static IReadOnlyList<string> SourceHashes(ProjectAiChatEvidenceSet evidence)
        => evidence.Sources
            .Select(source => Hash(source.SourceKind + "\\n" + source.ObjectReference))
            .Distinct(StringComparer.Ordinal)
            .OrderBy(value => value, StringComparer.Ordinal)
            .ToArray();

    /// <summary>
    /// Enum values must be defined and the trimmed name must be 1 to 120 characters.
    /// Release-context triggers need both a reference and a status, and manual triggers must have
    /// neither. Other kinds get no context checks.
    /// </summary>
    private static void ValidateTrigger(QualityFlightTrigger trigger)
    {
        ArgumentNullException.ThrowIfNull(trigger);
        if (!Enum.IsDefined(trigger.Kind) || !Enum.IsDefined(trigger.Milestone))
            throw new ArgumentException("The quality-flight trigger is invalid.", nameof(trigger));
        if (string.IsNullOrWhiteSpace(trigger.Name) || trigger.Name.Trim().Length > 120)
            throw new ArgumentException("The milestone name is invalid.", nameof(trigger));
        if (trigger.Kind == QualityFlightTriggerKind.ReleaseContext &&
            (string.IsNullOrWhiteSpace(trigger.ReleaseContextReference) ||
             string.IsNullOrWhiteSpace(trigger.ReleaseContextStatus)))
        {
            throw new ArgumentException(
                "Release-context triggers require an explicit context and status.",
                nameof(trigger));
        }
        if (trigger.Kind == QualityFlightTriggerKind.Manual &&
            (!string.IsNullOrWhiteSpace(trigger.ReleaseContextReference) ||
             !string.IsNullOrWhiteSpace(trigger.ReleaseContextStatus)))
        {
            throw new ArgumentException(
                "Manual triggers cannot contain a release context.",
                nameof(trigger));
        }
    }

    /// <summary>
    /// The length limit applies after trimming, so surrounding whitespace does not count toward the
    /// 200 characters.
    /// </summary>
    private static void ValidateIdempotencyKey(string value)
    {
        if (string.IsNullOrWhiteSpace(value) || value.Trim().Length > 200)
            throw new ArgumentException("The idempotency key is invalid.", nameof(value));
    }

    /// <summary>
    /// Produces 64 uppercase hex characters, the SHA-256 of the UTF-8 bytes.
    /// </summary>
    private static string Hash(string value)
        => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value)));

    private sealed record QualityFlightScope(
        QualityLensDefinition Definition,
        string ProjectReference,
        string UserReference);
}

/// <summary>
/// Hashes the user's id and active flag, then each group as id, role number and active flag, sorted
/// ordinally. Every row of ObjectPermissions, not only the user's rows, is appended as well. For
/// example, active user 42 in active group 7 with role 2 starts "42|True|7:2:True". A change to
/// membership or to any permission row changes the fingerprint.
/// </summary>
internal static class QualityFlightAccessFingerprint
{
    public static string Create(User user)
    {
        ArgumentNullException.ThrowIfNull(user);
        var groups = user.Groups
            .Select(group => $"{group.ID}:{(int)group.Role}:{group.IsActive}")
            .OrderBy(value => value, StringComparer.Ordinal);
        var builder = new StringBuilder(string.Join(
            "|",
            new[] { user.ID.ToString(CultureInfo.InvariantCulture), user.IsActive.ToString() }.Concat(groups)));

        // The ORDER BY ends with ID so the row order, and therefore the hash, is deterministic.
        // The cache information names the ObjectPermissions table.
        var permissions = user.Project.DataQuerier.ExecuteTable(
            "SELECT [ObjectType], [ObjectID], [GroupID], [AllowedPermissions], [DeniedPermissions], [Entail]\r\n" +
            "FROM [ObjectPermissions]\r\n" +
            "ORDER BY [ObjectType], [ObjectID], [GroupID], [ID]",
            new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("ObjectPermissions"));
        foreach (System.Data.DataRow row in permissions.Rows)
        {
            builder.Append('|')
                .Append(Convert.ToString(row["ObjectType"], CultureInfo.InvariantCulture)).Append(':')
                .Append(Convert.ToString(row["ObjectID"], CultureInfo.InvariantCulture)).Append(':')
                .Append(Convert.ToString(row["GroupID"], CultureInfo.InvariantCulture)).Append(':')
                .Append(Convert.ToString(row["AllowedPermissions"], CultureInfo.InvariantCulture)).Append(':')
                .Append(Convert.ToString(row["DeniedPermissions"], CultureInfo.InvariantCulture)).Append(':')
                .Append(Convert.ToString(row["Entail"], CultureInfo.InvariantCulture));
        }

        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(builder.ToString())));
    }
}

/// <summary>
/// CanManageProjectLenses passes both InternalUser and ProjectManager to HasRole and has no null
/// check of its own.
/// </summary>
public static class QualityLensAccessPolicy
{
    public static bool CanManageProjectLenses(User user)
        => user.HasRole(UserRole.InternalUser, UserRole.ProjectManager);

    /// <summary>
    /// Project-visible lenses require lens-management rights. Any other visibility requires the
    /// owner reference to equal the user's invariant id under ordinal comparison.
    /// </summary>
    public static bool CanMutate(QualityLensDefinition definition, User user)
    {
        ArgumentNullException.ThrowIfNull(definition);
        ArgumentNullException.ThrowIfNull(user);
        return definition.Visibility == QualityLensVisibility.Project
            ? CanManageProjectLenses(user)
            : string.Equals(
                definition.OwnerUserReference,
                user.ID.ToString(CultureInfo.InvariantCulture),
                StringComparison.Ordinal);
    }
}

public sealed record QualityFlightCaptureRequest(Guid LensId, QualityFlightTrigger Trigger, string IdempotencyKey);

/// <summary>
/// IdempotentReplay is true when an already stored snapshot was returned instead of the one just
/// built.
/// </summary>
public sealed record QualityFlightCaptureResult(QualityFlightTimelineEntry Snapshot, QualityFlightTimeline Timeline, bool IdempotentReplay);
