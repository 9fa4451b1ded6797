/*
 * Checks uploaded bytes for AI actions and stages them as short-lived attachment payloads, then
 * reads them back later for inspection or consumption. Each Stage method first checks that the
 * project and user match the actor binding and that the length is within the configured limit. It
 * then runs the matching area service's upload validation and, only on success, writes the payload
 * to the attachment store through CreateTicket. Inspect and Consume rebuild the same request
 * context from the actor, so the store can compare them against the context recorded at creation.
 * CreateConsumptionId gives callers a deterministic key to pass to those two reads.
 */
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed class AiActionAttachmentStagingService
{
    /// <summary>
    /// 512 * 1024 is 524,288 bytes.
    /// </summary>
    public const int MaximumMcpAttachmentBytes = 512 * 1024;
    private static readonly TestLibraryAttachmentService AttachmentService = new();
    private static readonly TestResultAttachmentService ResultAttachmentService = new();
    private static readonly RequirementAttachmentService RequirementAttachmentService = new();
    private static readonly PlanningAttachmentService PlanningAttachmentService = new();
    /// <summary>
    /// Holds staged payloads; creation, inspection and consumption all go through it with a context
    /// built from the actor.
    /// </summary>
    private readonly IAiActionAttachmentStore store;
    private readonly IAiSettings settings;
    private readonly AiExecutionOptions options;
    private readonly TimeProvider timeProvider;

    public AiActionAttachmentStagingService(
        IAiActionAttachmentStore store,
        IAiSettings settings,
        AiExecutionOptions options,
        TimeProvider timeProvider)
    {
        this.store = store;
        this.settings = settings;
        this.options = options;
        this.timeProvider = timeProvider;
    }

    /// <summary>
    /// The upper bound for every Stage method comes from settings, read on each access.
    /// </summary>
    public long MaximumAttachmentBytes => settings.MaximumAttachmentBytes;

    public AiActionAttachmentStageResult Stage(
        Project project,
        User user,
        AiActionActorBinding actor,
        int testCaseId,
        string fileName,
        string? mimeType,
        ReadOnlyMemory<byte> content)
    {
        // The length check rejects empty content, since a ReadOnlyMemory length is never negative.
        // A mismatched actor also lands here, with an empty message and no ticket.
        if (!Matches(project, user, actor) || content.Length is <= 0 || content.Length > MaximumAttachmentBytes)
        {
            return new AiActionAttachmentStageResult(TestLibraryAttachmentCode.InvalidInput, string.Empty, null);
        }

        // Path.GetFileName drops directory parts, so "docs/report.pdf" becomes "report.pdf". A
        // null name becomes an empty string rather than failing.
        string safeFileName = Path.GetFileName(fileName ?? string.Empty);
        // Domain validation runs only after the cheap actor and size checks have passed. It gets
        // the stripped name, not the caller's raw name.
        TestLibraryAttachmentValidation validation = AttachmentService.ValidateUpload(project, user, testCaseId, safeFileName, content);
        if (!validation.IsSuccess)
        {
            // The service's own code and message pass through unchanged, so the result can map
            // them to an action error.
            return new AiActionAttachmentStageResult(validation.Code, validation.Message, null);
        }

        // The store is written only after validation succeeds, so a rejected upload leaves nothing
        // staged.
        AiActionAttachmentTicket? ticket = CreateTicket(actor, safeFileName, mimeType, content);
        return new AiActionAttachmentStageResult(TestLibraryAttachmentCode.Succeeded, string.Empty, ticket);
    }

    /// <summary>
    /// Follows the same steps as Stage, but the target is a planned test case variant and
    /// validation is done by the test result attachment service.
    /// </summary>
    public AiActionTestResultAttachmentStageResult StageTestResult(
        Project project,
        User user,
        AiActionActorBinding actor,
        int plannedTestCaseVariantId,
        string fileName,
        string? mimeType,
        ReadOnlyMemory<byte> content)
    {
        if (!Matches(project, user, actor) || content.Length is <= 0 || content.Length > MaximumAttachmentBytes)
            return new AiActionTestResultAttachmentStageResult(TestResultAttachmentCode.InvalidInput, string.Empty, null);
        string safeFileName = Path.GetFileName(fileName ?? string.Empty);
        TestResultAttachmentValidation validation = ResultAttachmentService.ValidateUpload(project, user, plannedTestCaseVariantId, safeFileName, content);
        if (!validation.IsSuccess)
            return new AiActionTestResultAttachmentStageResult(validation.Code, validation.Message, null);
        return new AiActionTestResultAttachmentStageResult(TestResultAttachmentCode.Succeeded, string.Empty, CreateTicket(actor, safeFileName, mimeType, content));
    }

    /// <summary>
    /// Follows the same steps as Stage, but the owner is named by a kind string and an id, and
    /// validation is done by the requirement attachment service.
    /// </summary>
    public AiActionRequirementAttachmentStageResult StageRequirement(
        Project project,
        User user,
        AiActionActorBinding actor,
        string ownerKind,
        int ownerId,
        string fileName,
        string? mimeType,
        ReadOnlyMemory<byte> content)
    {
        if (!Matches(project, user, actor) || content.Length is <= 0 || content.Length > MaximumAttachmentBytes)
            return new AiActionRequirementAttachmentStageResult(RequirementAttachmentCode.InvalidInput, string.Empty, null);
        string safeFileName = Path.GetFileName(fileName ?? string.Empty);
        RequirementAttachmentValidation validation = RequirementAttachmentService.ValidateUpload(project, user, ownerKind, ownerId, safeFileName, content);
        if (!validation.IsSuccess)
            return new AiActionRequirementAttachmentStageResult(validation.Code, validation.Message, null);
        return new AiActionRequirementAttachmentStageResult(RequirementAttachmentCode.Succeeded, string.Empty, CreateTicket(actor, safeFileName, mimeType, content));
    }

    public AiActionAttachmentContent Inspect(AiActionActorBinding actor, string referenceId, Guid consumptionId)
    {
        // Rebuilds the context from the actor and passes the current UTC time, so the store can
        // check ownership and the expiry set at creation.
        return store.InspectForAction(referenceId, consumptionId, CreateContext(actor), timeProvider.GetUtcNow().UtcDateTime);
    }

    public AiActionAttachmentContent Consume(AiActionActorBinding actor, string referenceId, Guid consumptionId)
    {
        // Uses the same arguments as Inspect but calls the store's consuming operation.
        return store.ConsumeForAction(referenceId, consumptionId, CreateContext(actor), timeProvider.GetUtcNow().UtcDateTime);
    }

    /// <summary>
    /// Derives a Guid from the actor, capability, idempotency key and reference, so repeating a
    /// call with identical inputs yields the same consumption id.
    /// </summary>
    public static Guid CreateConsumptionId(AiActionActorBinding actor, string capabilityId, string idempotencyKey, string referenceId)
    {
        // Fields are joined with newlines in a fixed order. Numbers are formatted with the
        // invariant culture so the text, and therefore the hash, does not vary with locale.
        string canonical = string.Join(
            '\n',
            actor.ProjectId,
            actor.UserId.ToString(System.Globalization.CultureInfo.InvariantCulture),
            actor.CredentialId,
            ((int)actor.Surface).ToString(System.Globalization.CultureInfo.InvariantCulture),
            capabilityId,
            idempotencyKey,
            referenceId);
        // Takes the first 16 bytes of the 32-byte SHA-256 digest of the UTF-8 text, which is
        // exactly the size a Guid needs.
        return new Guid(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(canonical)).AsSpan(0, 16));
    }

    private static bool Matches(Project project, User user, AiActionActorBinding actor)
    {
        // The project id is compared ordinally, so case differences fail. An inactive user fails
        // even when both ids match.
        return string.Equals(project.UniqueIDAsString, actor.ProjectId, StringComparison.Ordinal)
            && user.ID == actor.UserId && user.IsActive;
    }

    private AiActionAttachmentTicket CreateTicket(AiActionActorBinding actor, string fileName, string? mimeType, ReadOnlyMemory<byte> content)
    {
        // The clock is read once, so the expiry is exactly creation time plus
        // options.PayloadRetention.
        DateTime now = timeProvider.GetUtcNow().UtcDateTime;
        return store.CreateForAction(fileName, NormalizeMimeType(mimeType), content, CreateContext(actor), now, now.Add(options.PayloadRetention));
    }

    private static AiRequestContext CreateContext(AiActionActorBinding actor)
    {
        // Only the AppAi and Mcp surfaces map to a caller kind. Any other surface throws, so
        // staging, inspecting or consuming from it raises an exception instead of returning a
        // result.
        var kind = actor.Surface switch
        {
            RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.AppAi => SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiCallerKind.App,
            RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.Mcp => SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiCallerKind.Mcp,
            _ => throw new InvalidOperationException("Die Oberfläche unterstützt keine KI-Aktionsanhänge."),
        };
        return new AiRequestContext
        {
            CallerKind = kind,
            UserReference = actor.UserId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ":" + actor.CredentialId,
            ProjectReference = actor.ProjectId,
        };
    }

    private static string NormalizeMimeType(string? mimeType)
    {
        string normalized = mimeType?.Trim() ?? string.Empty;
        // Trimmed input falls back to application/octet-stream when it is blank, longer than 200
        // characters or contains a control character. For example, " text/plain " becomes
        // "text/plain".
        return string.IsNullOrWhiteSpace(normalized) || normalized.Length > 200 || normalized.Any(char.IsControl)
            ? "application/octet-stream"
            : normalized;
    }

    /// <summary>
    /// Follows the same steps as StageRequirement, but validation is done by the planning
    /// attachment service.
    /// </summary>
    public AiActionPlanningAttachmentStageResult StagePlanningAttachment(
        Project project,
        User user,
        AiActionActorBinding actor,
        string ownerKind,
        int ownerId,
        string fileName,
        string? mimeType,
        ReadOnlyMemory<byte> content)
    {
        if (!Matches(project, user, actor) || content.Length is <= 0 || content.Length > MaximumAttachmentBytes)
            return new AiActionPlanningAttachmentStageResult(PlanningAttachmentCode.InvalidInput, string.Empty, null);
        string safeFileName = Path.GetFileName(fileName ?? string.Empty);
        PlanningAttachmentValidation validation = PlanningAttachmentService.ValidateUpload(project, user, ownerKind, ownerId, safeFileName, content);
        if (!validation.IsSuccess)
            return new AiActionPlanningAttachmentStageResult(validation.Code, validation.Message, null);
        return new AiActionPlanningAttachmentStageResult(PlanningAttachmentCode.Succeeded, string.Empty, CreateTicket(actor, safeFileName, mimeType, content));
    }

    public AiActionRequirementWordImportStageResult StageRequirementWordImport(
        Project project,
        User user,
        AiActionActorBinding actor,
        string destinationKind,
        int destinationId,
        string fileName,
        string? mimeType,
        ReadOnlyMemory<byte> content)
    {
        // Here the name is stripped before the actor check, because the supported-name and
        // signature checks below need it.
        string safeFileName = Path.GetFileName(fileName ?? string.Empty);
        // All conditions are combined with short-circuit AND, so the destination lookup and
        // signature check run only after the cheaper checks pass. Content must be at least 8
        // bytes. It is capped by both the settings limit and 26,214,400 bytes (25 MiB), so the
        // smaller of the two applies.
        bool valid = Matches(project, user, actor)
            && content.Length >= 8
            && content.Length <= MaximumAttachmentBytes
            && content.Length <= 26214400L
            && RequirementWordImportService.IsSupportedFileName(safeFileName)
            && RequirementWordImportService.ResolveDestination(project, user, destinationKind, destinationId) is not null
            && RequirementWordImportService.HasSupportedSignature(content, safeFileName);
        // Any failed condition gives the same InvalidInput code with no message, unlike the other
        // Stage methods, which pass on the validator's code.
        return valid
            ? new AiActionRequirementWordImportStageResult(null, CreateTicket(actor, safeFileName, mimeType, content))
            : new AiActionRequirementWordImportStageResult(AiActionErrorCode.InvalidInput, null);
    }
}

public sealed record AiActionAttachmentStageResult(
    TestLibraryAttachmentCode Code,
    string Message,
    AiActionAttachmentTicket? Ticket)
{
    /// <summary>
    /// Success requires both the Succeeded code and a ticket.
    /// </summary>
    public bool IsSuccess => Code == TestLibraryAttachmentCode.Succeeded && Ticket is not null;
    /// <summary>
    /// TargetNotFound maps to NotFound and Denied maps to PermissionDenied. Every other code,
    /// including Succeeded, maps to InvalidInput.
    /// </summary>
    public AiActionErrorCode ActionErrorCode => Code is TestLibraryAttachmentCode.TargetNotFound ? AiActionErrorCode.NotFound : Code is TestLibraryAttachmentCode.Denied ? AiActionErrorCode.PermissionDenied : AiActionErrorCode.InvalidInput;
}

public sealed record AiActionTestResultAttachmentStageResult(TestResultAttachmentCode Code, string Message, AiActionAttachmentTicket? Ticket)
{
    public bool IsSuccess => Code == TestResultAttachmentCode.Succeeded && Ticket is not null;
    /// <summary>
    /// Both not-found codes map to NotFound, and Denied or Locked map to PermissionDenied. Every
    /// remaining code maps to InvalidInput.
    /// </summary>
    public AiActionErrorCode ActionErrorCode => Code is TestResultAttachmentCode.RecordNotFound or TestResultAttachmentCode.ObjectNotFound ? AiActionErrorCode.NotFound : Code is TestResultAttachmentCode.Denied or TestResultAttachmentCode.Locked ? AiActionErrorCode.PermissionDenied : AiActionErrorCode.InvalidInput;
}
