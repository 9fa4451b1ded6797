/*
 * Serves MCP tool calls for two features: browsing and restoring a project's trash, and running
 * vendor imports as background jobs. Trash picks listing, reading an entry, searching
 * destinations, previewing or restoring from the restore flag and the arguments present, then
 * turns domain exceptions into AiActionException codes. Vendor import jobs are keyed by an
 * operation id plus a SHA-256 fingerprint of the canonicalised arguments, so a retried queue call
 * returns the existing job instead of adding another. Job lookups are always scoped to the current
 * project and user.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    /// <summary>
    /// The restore flag picks the access path: restores go through PersonalWriteActor, while reads
    /// use the context's project access. Both paths reject callers who authenticated with the
    /// global admin key.
    /// </summary>
    private JObject Trash(McpAccessContext context, JObject args, bool restore)
    {
        var project = restore ? PersonalWriteActor(context) : context.ProjectAccess;
        if (project.AuthenticatedViaGlobalAdminKey) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden);
        // One timestamp is taken here and passed to every catalog and subtree call, so a single
        // request works against one consistent time.
        var now = DateTime.UtcNow;
        // A missing entryId gives null. Its meaning then depends on the mode: it is required for
        // destination search and restore, and optional for listing.
        var entryId = args.Value<string>("entryId") is { } idText ? Guid.Parse(idText) : (Guid?)null;
        try
        {
            if (!restore)
            {
                // Destination search has to know which entry is being placed, so a search without
                // entryId is InvalidArguments.
                if (args.Value<string>("destinationSearch") is { } search)
                {
                    if (!entryId.HasValue) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidArguments);
                    return SerializeTrashResult(ProjectTrashCatalog.FindDestinations(project.Project, project.User, entryId.Value, now, search));
                }
                if (entryId.HasValue) return SerializeTrashResult(ProjectTrashCatalog.ReadContents(project.Project, project.User, entryId.Value, now));
                // With no entry id, the whole trash is returned a page at a time. The "after"
                // token is deserialised as the paging cursor, and limit defaults to 25.
                var cursor = args["after"]?.ToObject<ProjectTrashPageCursor>();
                return JObject.FromObject(ProjectTrashCatalog.List(project.Project, project.User, now, args.Value<int?>("limit") ?? 25, cursor));
            }
            // A restore needs a real entry id. Both a missing id and Guid.Empty are rejected.
            if (!entryId.HasValue || entryId.Value == Guid.Empty) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidArguments);
            var destination = ReadTrashDestination(args);
            // The preview mode returns at this point, before either restore method is called.
            if (args.Value<string>("mode") == "preview") return SerializeTrashResult(ProjectTrashCatalog.PreviewRestore(project.Project, project.User, entryId.Value, now, destination));
            var suffix = ProjectTrashLocalization.Get("RestoreSuffix");
            // A null destination (no "destination" object) restores to the original location.
            // Otherwise the entry is restored under the chosen destination. Both calls get the
            // same localised suffix.
            var result = destination == null
                ? ProjectTrashSubtree.RestoreAtOriginalLocation(project.Project, project.User, entryId.Value, now, suffix)
                : ProjectTrashSubtree.RestoreTo(project.Project, project.User, entryId.Value, now, destination, suffix);
            return JObject.FromObject(result);
        }
        catch (ProjectTrashPlanningReferenceUnavailableException exception)
        {
            // A missing planning reference is reported as Conflict with its own localised message,
            // not with the generic mapping below.
            throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict, ProjectTrashLocalization.Get("PlanningReferenceUnavailable"), exception);
        }
        catch (SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading.ProjectSchemaUpgradeRequiredException exception)
        {
            throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.ProjectUpgradeRequired, WorkflowText.AdminWeb_ProjectUpgradeRequired, exception);
        }
        catch (Exception exception) when (exception is UnauthorizedAccessException or ArgumentException or InvalidOperationException or ProjectTrashBusyException or FormatException or Newtonsoft.Json.JsonException)
        {
            // Rejected operations are logged at Information level together with the entry id, then
            // rethrown.
            _httpContextAccessor.HttpContext!.RequestServices.GetRequiredService<Microsoft.Extensions.Logging.ILogger<McpToolService>>().LogInformation(exception, "Project trash API operation rejected for {EntryId}.", entryId);
            // Exception types map to codes as follows: UnauthorizedAccessException gives
            // Forbidden; ArgumentException (including subclasses), FormatException and
            // JsonException give InvalidArguments; InvalidOperationException and
            // ProjectTrashBusyException give Conflict.
            throw new AiActionException(exception is UnauthorizedAccessException ? RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden : exception is ArgumentException or FormatException or Newtonsoft.Json.JsonException ? RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidArguments : RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict, exception);
        }
    }

    /// <summary>
    /// A null catalog result becomes ActionFailed, so callers never get an empty object for a
    /// lookup that produced nothing.
    /// </summary>
    private static JObject SerializeTrashResult(object value) => value == null
        ? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.ActionFailed)
        : JObject.FromObject(value);

    /// <summary>
    /// Returns null when "destination" is absent or is not an object. The root kind must have id 0
    /// and no uniqueId. Any other kind needs id of at least 1 and a non-empty uniqueId, so
    /// {kind:"folder", id:5} without a uniqueId is InvalidArguments.
    /// </summary>
    private static ProjectTrashDestinationOption ReadTrashDestination(JObject args)
    {
        if (args["destination"] is not JObject destination) return null;
        var kind = destination.Value<string>("kind");
        var id = destination.Value<int>("id");
        var uniqueId = destination.Value<string>("uniqueId") is { } text ? Guid.Parse(text) : (Guid?)null;
        if (kind == "root" ? id != 0 || uniqueId.HasValue : id < 1 || !uniqueId.HasValue || uniqueId.Value == Guid.Empty) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidArguments);
        return new ProjectTrashDestinationOption(kind, id, uniqueId, "");
    }

    /// <summary>
    /// Queues a job idempotently. The first call with a given operationId queues it, and repeats
    /// with identical arguments and target return that job's status.
    /// </summary>
    private JObject QueueVendorImport(McpAccessContext context, JObject arguments, int target, SybeNix.Runtime.Code.BusinessLogic.ProviderMigration.VendorMigrationPackage package)
    {
        var project = context.ProjectAccess;
        var actor = project.User;
        var current = project.Project;
        var store = _httpContextAccessor.HttpContext!.RequestServices.GetRequiredService<WebMvcApplication.Code.Services.VendorImports.VendorImportJobStore>();
        // The operationId doubles as the job id, so it must parse as a Guid and must not be
        // Guid.Empty.
        if (!Guid.TryParse(arguments.Value<string>("operationId"), out var operationId) || operationId == Guid.Empty) throw new SybeNix.Runtime.Code.BusinessLogic.ProviderMigration.VendorMigrationException("Invalid");
        var expectedFingerprint = arguments.Value<string>("expectedFingerprint");
        // The fingerprint is uppercase hex SHA-256 over compact JSON whose keys are sorted.
        // Reordered keys produce the same hash, but any changed value, including
        // expectedFingerprint, produces a different one.
        var requestFingerprint = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(Canonical(arguments).ToString(Newtonsoft.Json.Formatting.None))));
        var existing = store.GetOwned(operationId.ToString("D"), current.UniqueIDAsString, actor.ID, actor.UniqueID.ToString("D"));
        if (existing != null)
        {
            // A repeated operationId with a different target or a different argument hash is
            // RequestConflict. A matching repeat only reports status and does not queue again.
            if (existing.TargetUnitId != target || existing.RequestFingerprint != requestFingerprint) throw new SybeNix.Runtime.Code.BusinessLogic.ProviderMigration.VendorMigrationException("RequestConflict");
            return JObject.FromObject(WebMvcApplication.Code.Services.VendorImports.VendorImportJobStatus.From(existing));
        }
        var preview = SybeNix.Runtime.Code.BusinessLogic.ProviderMigration.VendorMigrationService.PreviewForBackgroundImport(current, actor, package, target);
        // A fresh preview is computed now and must still be applicable and match the fingerprint
        // the client saw. Otherwise PreviewChanged is thrown, so the client is never queued a job
        // for different data than it previewed.
        if (!preview.CanApply || preview.Fingerprint != expectedFingerprint) throw new SybeNix.Runtime.Code.BusinessLogic.ProviderMigration.VendorMigrationException("PreviewChanged");
        var input = WebMvcApplication.Code.Services.VendorImports.VendorImportJobInput.Confirm(package, preview);
        var job = store.Queue(new WebMvcApplication.Code.Services.VendorImports.VendorImportJob
        {
            Id = operationId.ToString("D"),
            ProjectId = current.UniqueIDAsString,
            UserId = actor.ID,
            UserUniqueId = actor.UniqueID.ToString("D"),
            TargetUnitId = target,
            Label = package.SourceKey,
            TotalBatches = input.Batches.Length,
            RequestFingerprint = requestFingerprint
        }, input);
        return JObject.FromObject(WebMvcApplication.Code.Services.VendorImports.VendorImportJobStatus.From(job));
    }

    private JObject VendorImportOperation(McpAccessContext context, JObject arguments, string operation)
    {
        var project = context.ProjectAccess;
        var http = _httpContextAccessor.HttpContext ?? throw new InvalidOperationException("Request scope required.");
        // While the demo budget is enabled, or the caller is a shared demo visitor, every job
        // operation is refused. The async visitor check is waited on synchronously.
        if (http.RequestServices.GetRequiredService<WebMvcApplication.Code.AI.Demo.DemoAiBudgetOptions>().Enabled || WebMvcApplication.Code.AI.Demo.PublicDemoAccessMiddleware.IsSharedVisitorAsync(http).GetAwaiter().GetResult())
            throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden);
        // Only cancel and resume need the write capability. List, status and receipt need only
        // read access.
        if ((operation == "cancel" || operation == "resume") && !context.CanWriteCapability("project.vendor-migration.apply")) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.ScopeRequired);
        var current = project.Project;
        var actor = project.User;
        var store = http.RequestServices.GetRequiredService<WebMvcApplication.Code.Services.VendorImports.VendorImportJobStore>();
        if (operation == "list")
        {
            // Caches CanImport per target unit, so each distinct unit is checked once. For
            // example, three jobs on unit 4 cost one check. Jobs on units the user can no longer
            // import are left out of the list.
            var allowed = new Dictionary<int, bool>();
            var jobs = store.ListOwned(current.UniqueIDAsString, actor.ID, actor.UniqueID.ToString("D"))
                .Where(item => allowed.TryGetValue(item.TargetUnitId, out var can) ? can : allowed[item.TargetUnitId] = SybeNix.Runtime.Code.BusinessLogic.ProviderMigration.VendorMigrationService.CanImport(current, actor, item.TargetUnitId))
                .Select(WebMvcApplication.Code.Services.VendorImports.VendorImportJobStatus.From).ToArray();
            return JObject.FromObject(new WebMvcApplication.Code.Services.VendorImports.VendorImportJobList(jobs));
        }
        // The id is reformatted to "D" so other accepted Guid spellings still match the stored id.
        // A missing jobId makes Guid.Parse throw.
        var jobId = Guid.Parse(arguments.Value<string>("jobId")!).ToString("D");
        var job = store.GetOwned(jobId, current.UniqueIDAsString, actor.ID, actor.UniqueID.ToString("D"));
        // An unknown job and a job on a unit the user cannot import both give
        // KeyNotFoundException, so the two cases look identical to the caller.
        if (job == null || !SybeNix.Runtime.Code.BusinessLogic.ProviderMigration.VendorMigrationService.CanImport(current, actor, job.TargetUnitId)) throw new KeyNotFoundException();
        if (operation == "receipt")
        {
            var receipt = WebMvcApplication.Code.Services.VendorImports.VendorImportJobReceipt.Read(store, job) ?? throw new KeyNotFoundException();
            // When a receipt names an imported run, that run must exist and be viewable, or the
            // whole receipt is hidden.
            if (receipt.ImportedResultRunId is { } runId)
            {
                var importedRun = current.TestRunManager.GetTestRunByID(runId);
                if (importedRun == null || !new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers.TestRunTreeController(current, actor).CanViewTestRun(importedRun)) throw new KeyNotFoundException();
            }
            return JObject.FromObject(receipt);
        }
        if (operation == "cancel") store.Cancel(job);
        else if (operation == "resume") store.Resume(job);
        else if (operation != "status") throw new ArgumentOutOfRangeException(nameof(operation));
        // The job is read again after a cancel or resume, so the returned status reflects the
        // store's updated state.
        return JObject.FromObject(WebMvcApplication.Code.Services.VendorImports.VendorImportJobStatus.From(store.GetOwned(jobId, current.UniqueIDAsString, actor.ID, actor.UniqueID.ToString("D")) ?? throw new KeyNotFoundException()));
    }

    private JObject ReadVendorResultRun(McpAccessContext context, JObject arguments)
    {
        var project = context.ProjectAccess;
        var http = _httpContextAccessor.HttpContext ?? throw new InvalidOperationException("Request scope required.");
        if (http.RequestServices.GetRequiredService<WebMvcApplication.Code.AI.Demo.DemoAiBudgetOptions>().Enabled || WebMvcApplication.Code.AI.Demo.PublicDemoAccessMiddleware.IsSharedVisitorAsync(http).GetAwaiter().GetResult()) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden);
        var run = project.Project.TestRunManager.GetTestRunByID(arguments.Value<int>("runId"));
        // The run must exist, must come from a vendor import (VendorImportSource set) and must be
        // viewable by the user. The page defaults to 1.
        if (run == null || run.VendorImportSource == null || !new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers.TestRunTreeController(project.Project, project.User).CanViewTestRun(run)) throw new KeyNotFoundException();
        return JObject.FromObject(WebMvcApplication.Code.Services.VendorImports.ImportedResultRunQuery.Read(run, project.User, arguments.Value<int?>("page") ?? 1));
    }

    /// <summary>
    /// Rebuilds a token recursively with object properties in ordinal name order. Array order is
    /// kept, and leaf values are deep-cloned. For example, {"b":1,"a":[{"d":2,"c":3}]} becomes
    /// {"a":[{"c":3,"d":2}],"b":1}.
    /// </summary>
    private static JToken Canonical(JToken value)
    {
        if (value is JObject object_) return new JObject(object_.Properties().OrderBy(property => property.Name, StringComparer.Ordinal).Select(property => new JProperty(property.Name, Canonical(property.Value))));
        if (value is JArray array) return new JArray(array.Select(Canonical));
        return value.DeepClone();
    }
}
