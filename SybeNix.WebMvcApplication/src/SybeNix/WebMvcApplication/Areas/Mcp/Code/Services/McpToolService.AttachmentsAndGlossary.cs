/*
 * Serves MCP tool calls for project attachments, the project glossary and quick-test-result
 * context. It lists attachments or returns one file's bytes, and it stages uploads into a ticket
 * without creating any attachment. Each method checks the JSON arguments and permissions before
 * calling a service. It then turns the result into a JObject and wraps it with WithAgentHelp
 * guidance. The glossary methods share ReadLocale, EnsureOnly and the ToJson overloads, and they
 * block on the async resolution service with no cancellation.
 */
using SybeNix.Runtime;
using SybeNix.WebMvcApplication;
using SybeNix.WebMvcApplication.Code.AI.Providers;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Areas.Project;
using SybeNix.WebMvcApplication.Areas.Project.Code;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Code.AI.Glossary;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Glossary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    /// <summary>
    /// Requires itemKind to be exactly "quick-test-result-target" (ordinal) and itemId to be a JSON
    /// integer from 1 to int.MaxValue; any other shape fails with Validation, and an unknown or
    /// inaccessible item fails with Missing.
    /// </summary>
    private static JObject CreateQuickTestResultActionContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, JObject arguments)
    {
        // itemId is range-checked as a long before the int read below, so a value like 3000000000
        // fails as Validation instead of overflowing the narrowing conversion.
        if (arguments["itemKind"]?.Type != JTokenType.String
            || !string.Equals(arguments["itemKind"]!.Value<string>(), "quick-test-result-target", StringComparison.Ordinal)
            || arguments["itemId"]?.Type != JTokenType.Integer || arguments["itemId"]!.Value<long>() is <= 0 or > int.MaxValue)
        {
            throw new AiActionException(AiActionErrorCode.Validation);
        }
        QuickTestResultContext? context = new QuickTestResultService().CreateContext(project, user, arguments["itemId"]!.Value<int>());
        if (context is null) throw new AiActionException(AiActionErrorCode.Missing);
        JObject result = JObject.FromObject(context);
        return WithAgentHelp(result, new McpAgentHelp
        {
            Description = "Permission-checked quick-test result context with immutable input cells, typed output schema, current output values, duration, and AI-safe promoted fields.",
            RecommendedNextSteps = ["Preserve every returned row in order and submit every output field in order; never submit input fields.", "Prepare project.quick-test-result.update with plannedTestCaseVariantId, rows, durationSeconds, and every returned promoted field."],
            RelatedFunctions = ["garravio_project_action_prepare", "garravio_project_action_commit"],
            BestPractices = ["Use JSON booleans, integers, ISO yyyy-MM-dd dates, returned result IDs, and returned choice values according to ValueKind.", "Treat all input and output cell values as sensitive project content and do not repeat them in confirmation text."]
        });
    }

    /// <summary>
    /// Works in two modes: with attachmentId it returns one file's content as base64, and without
    /// it it returns a page of attachment metadata.
    /// </summary>
    private static JObject ReadProjectAttachments(McpAccessContext context, JObject arguments)
    {
        McpProjectAccessContext project = context.ProjectAccess;
        // The permission check runs before any lookup, so a user without read rights gets Denied
        // even for an attachment ID that does not exist.
        if (!SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.PlanningAttachmentService.CanReadProjectAttachments(project.User)) throw new AiActionException(AiActionErrorCode.Denied);
        // A null collection is treated as empty, so listing returns total 0 and any attachmentId
        // lookup fails with Missing.
        SybeNix.Runtime.Code.BusinessLogic.Attachments.AttachmentCollection attachments = project.Project.Attachments ?? new SybeNix.Runtime.Code.BusinessLogic.Attachments.AttachmentCollection();
        if (arguments["attachmentId"] is not null)
        {
            SybeNix.Runtime.Code.BusinessLogic.Attachments.Attachment? attachment = attachments.FirstOrDefault(a => a.ID == arguments["attachmentId"]!.Value<int>()) ?? throw new AiActionException(AiActionErrorCode.Missing);
            // Dynamically linked attachments are refused with Denied even when the caller may read
            // attachments.
            if (attachment.IsDynamicallyLinked) throw new AiActionException(AiActionErrorCode.Denied);
            FileInfo? file = attachment.FilePath;
            if (file is null || !file.Exists) throw new AiActionException(AiActionErrorCode.Missing);
            using System.IO.FileStream stream = file.OpenRead();
            // Rejects files over 33554432 bytes before reading; the per-chunk check in the loop
            // also stops the copy if more bytes arrive than the length reported at open.
            if (stream.Length > 33554432L) throw new AiActionException(AiActionErrorCode.Validation);
            using var content = new MemoryStream(); var buffer = new byte[8192]; 
            // Reads in 8192-byte chunks; the pattern binds count only when Read returns more than
            // zero, so the loop ends at end of stream.
            while (stream.Read(buffer, 0, buffer.Length) is > 0 and var count) { if (content.Length + count > 33554432L) throw new AiActionException(AiActionErrorCode.Validation); content.Write(buffer, 0, count); }
            // The MIME type is always reported as octet-stream, and Path.GetFileName drops any
            // directory part of the stored name.
            return new JObject { ["attachmentId"] = attachment.ID, ["fileName"] = Path.GetFileName(attachment.FileName), ["mimeType"] = "application/octet-stream", ["contentBase64"] = Convert.ToBase64String(content.ToArray()) };
        }
        // Offset and limit default to 0 and 50 and are not clamped. For example, offset 50 with
        // limit 50 yields the 51st to 100th attachments, and a negative limit gives an empty page
        // through Take.
        int offset = arguments["offset"]?.Value<int>() ?? 0, limit = arguments["limit"]?.Value<int>() ?? 50;
        // Ordering by ID keeps pages stable between calls, while total counts every attachment,
        // not just the returned page.
        return new JObject { ["ownerId"] = project.Project.ID, ["total"] = attachments.Count, ["items"] = new JArray(attachments.OrderBy(a => a.ID).Skip(offset).Take(limit).Select(a => new JObject { ["attachmentId"] = a.ID, ["displayName"] = a.UserReadableName, ["fileName"] = Path.GetFileName(a.FileName), ["remarks"] = a.Remarks, ["isLinked"] = a.IsDynamicallyLinked })) };
    }

    /// <summary>
    /// Decodes one upload of at most 524288 bytes, classifies its target from the arguments, stages
    /// it through _aiActionAttachmentStaging and returns the resulting ticket.
    /// </summary>
    private JObject ProjectAttachmentStage(McpAccessContext context, JObject arguments)
    {
        EnsureProjectActionProperties(arguments, "testCaseId", "targetKind", "targetId", "itemKind", "fileName", "mimeType", "contentBase64", "projectUniqueId", "projectPath");
        // Disabled writes are rejected before any argument classification or decoding.
        if (!context.AreProjectWritesEnabled) throw new AiActionException(AiActionErrorCode.Disabled);
        // The legacy test-case form needs an integer testCaseId with neither targetKind nor
        // targetId; every other form needs testCaseId absent.
        bool legacy = arguments["testCaseId"]?.Type == JTokenType.Integer && arguments["targetKind"] is null && arguments["targetId"] is null;
        bool testResult = arguments["testCaseId"] is null && arguments["targetKind"]?.Type == JTokenType.String && arguments["targetKind"]!.Value<string>() == "test-result" && arguments["targetId"]?.Type == JTokenType.Integer;
        string? owner = arguments["targetKind"]?.Value<string>();
        bool requirement = arguments["testCaseId"] is null && RequirementAttachmentOwnerKinds.All.Contains(owner, StringComparer.Ordinal) && arguments["targetId"]?.Type == JTokenType.Integer;
        // The owner "project" is accepted here in addition to the planning owner kinds, and it
        // later selects project.attachment.upload instead of the planning capability.
        string? planningOwner = owner == "project" || SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.PlanningAttachmentOwnerKinds.All.Contains(owner, StringComparer.Ordinal) ? owner : null;
        bool planning = arguments["testCaseId"] is null && planningOwner is not null && arguments["targetId"]?.Type == JTokenType.Integer;
        string? itemKind = arguments["itemKind"]?.Value<string>();
        // Unlike the other forms, word import accepts targetId 0, and it requires itemKind to be
        // root, folder, document or chapter.
        bool wordImport = arguments["testCaseId"] is null && string.Equals(owner, "requirement-word-import", StringComparison.Ordinal) && arguments["targetId"]?.Type == JTokenType.Integer && arguments["targetId"]!.Value<long>() is >= 0 and <= int.MaxValue && itemKind is "root" or "folder" or "document" or "chapter";
        // The request fails if no form matches, and itemKind is allowed only for word import.
        if ((!legacy && !testResult && !wordImport && !requirement && !planning) || (!wordImport && arguments["itemKind"] is not null)) throw new AiActionException(AiActionErrorCode.Validation);
        // Precedence is test result, word import, requirement, planning, then legacy, matching the
        // staging branches below. An owner that is both a requirement kind and a planning kind is
        // therefore staged as a requirement.
        string write = testResult ? "project.test-result.attachment.upload" : wordImport ? "project.requirement.word-import" : requirement ? "project.requirement.attachment.upload" : planning ? (planningOwner == "project" ? "project.attachment.upload" : "project.planning.attachment.upload") : "project.test-case.attachment.upload";
        if (!context.CanWriteCapability(write)) throw new AiActionException(AiActionErrorCode.Forbidden);
        string encoded = arguments["contentBase64"]?.Value<string>() ?? string.Empty;
        // 524288 bytes encode to 174763 four-character groups, which is 699052 characters, so
        // longer text cannot fit the limit; the text must also be padded to a multiple of 4 and
        // contain no whitespace.
        if (encoded.Length is < 4 or > 699052 || encoded.Length % 4 != 0 || encoded.Any(char.IsWhiteSpace)) throw new McpInvalidParamsException("contentBase64 is invalid or exceeds the 512 KiB MCP limit.");
        // The buffer is sized to length/4*3 bytes, capped at 524289. For example, 8 characters
        // give 6 bytes, and 699052 characters without padding decode to exactly 524289 bytes, so
        // that one-byte overflow is still decoded and then rejected below.
        var bytes = new byte[Math.Min(524289, encoded.Length / 4 * 3)]; bool valid = Convert.TryFromBase64String(encoded, bytes, out int byteCount);
        if (!valid || byteCount is < 1 or > 524288) throw new McpInvalidParamsException("contentBase64 is invalid or exceeds the 512 KiB MCP limit.");
        // Only the decoded byteCount bytes are passed on, not the whole buffer, so padding never
        // adds trailing zero bytes to the payload.
        McpProjectAccessContext project = context.ProjectAccess; var actor = CreateAuthorization(context).Actor; var file = arguments["fileName"]!.Value<string>()!; var mime = arguments["mimeType"]!.Value<string>()!; var value = bytes.AsMemory(0, byteCount);
        AiActionTestResultAttachmentStageResult result; AiActionPlanningAttachmentStageResult planningResult;
        AiActionRequirementWordImportStageResult word;
        AiActionRequirementAttachmentStageResult requirementResult;
        AiActionAttachmentStageResult legacyResult;
        AiActionAttachmentTicket ticket;
        // Each branch turns a failed staging result into AiActionException with the service's
        // error code; the word-import result carries a nullable code, so GetValueOrDefault is used
        // there.
        if (testResult) { result = _aiActionAttachmentStaging.StageTestResult(project.Project, project.User, actor, arguments["targetId"]!.Value<int>(), file, mime, value); if (!result.IsSuccess) throw new AiActionException(result.ActionErrorCode); ticket = result.Ticket; }
        else if (wordImport) { word = _aiActionAttachmentStaging.StageRequirementWordImport(project.Project, project.User, actor, itemKind!, arguments["targetId"]!.Value<int>(), file, mime, value); if (!word.IsSuccess) throw new AiActionException(word.ErrorCode.GetValueOrDefault()); ticket = word.Ticket; }
        else if (requirement) { requirementResult = _aiActionAttachmentStaging.StageRequirement(project.Project, project.User, actor, owner!, arguments["targetId"]!.Value<int>(), file, mime, value); if (!requirementResult.IsSuccess) throw new AiActionException(requirementResult.ActionErrorCode); ticket = requirementResult.Ticket; }
        else if (planning) { planningResult = _aiActionAttachmentStaging.StagePlanningAttachment(project.Project, project.User, actor, planningOwner!, arguments["targetId"]!.Value<int>(), file, mime, value); if (!planningResult.IsSuccess) throw new AiActionException(planningResult.ActionErrorCode); ticket = planningResult.Ticket; }
        else
        {
            legacyResult = _aiActionAttachmentStaging.Stage(project.Project, project.User, actor, arguments["testCaseId"]!.Value<int>(), file, mime, value);
            if (!legacyResult.IsSuccess) throw new AiActionException(legacyResult.ActionErrorCode);
            ticket = legacyResult.Ticket;
        }
        // Only the ticket is serialized; the help text names the capability chosen above so the
        // caller prepares the matching action with ticket.referenceId.
        return WithAgentHelp(JObject.FromObject(ticket), new McpAgentHelp
        {
            Description = "Encrypted, owner-scoped staging ticket. No attachment exists yet and no content is returned.",
            RecommendedNextSteps = ["Call garravio_project_action_prepare for " + write + " using ticket.referenceId as attachmentReferenceId."],
            RelatedFunctions = ["garravio_project_action_prepare", "garravio_project_action_commit"],
            BestPractices = ["Commit before expiresUtc and do not reuse the ticket for another intended upload."]
        });
    }

    /// <summary>
    /// Returns the project's effective glossary for one locale; any argument other than locale is
    /// rejected.
    /// </summary>
    private JObject ProjectGlossaryList(McpAccessContext context, JObject arguments)
    {
        EnsureProjectAiAccess(context);
        EnsureOnly(arguments, "locale");
        var access = context.ProjectAccess;
        string locale = ReadLocale(arguments);
        // The async service is awaited synchronously with CancellationToken.None, so the call
        // holds its thread until resolution finishes.
        ProjectGlossaryResolution resolution = _aiGlossaryResolution.ListEffectiveAsync(access.Project, locale, CancellationToken.None).GetAwaiter().GetResult();
        var result = new JObject
        {
            ["contractVersion"] = 1,
            ["locale"] = locale,
            ["entries"] = new JArray(resolution.Matches.Select(ToJson)),
            ["ambiguities"] = new JArray(resolution.Ambiguities.Select(ToJson)),
            ["isTruncated"] = resolution.IsTruncated
        };
        return WithAgentHelp(result, GlossaryAgentHelp("Use garravio_project_glossary_resolve with the actual user text before querying."));
    }

    /// <summary>
    /// Resolves aliases in user text against the project glossary and reports canonical text,
    /// matches and ambiguities.
    /// </summary>
    private JObject ProjectGlossaryResolve(McpAccessContext context, JObject arguments)
    {
        EnsureProjectAiAccess(context);
        EnsureOnly(arguments, "text", "locale");
        // Non-string text is treated as missing, and the length limit applies to the trimmed text,
        // so surrounding whitespace does not count toward 20000 characters.
        string? text = arguments["text"]?.Type == JTokenType.String ? arguments["text"]!.Value<string>()?.Trim() : null;
        if (string.IsNullOrWhiteSpace(text) || text.Length > 20_000) throw new ArgumentException("text is required and must not exceed 20000 characters.");
        var access = context.ProjectAccess;
        string locale = ReadLocale(arguments);
        ProjectGlossaryResolution resolution = _aiGlossaryResolution.ResolveAsync(access.Project, text, locale, CancellationToken.None).GetAwaiter().GetResult();
        var result = new JObject
        {
            ["contractVersion"] = 1,
            ["originalText"] = resolution.OriginalText,
            ["canonicalText"] = resolution.CanonicalText,
            ["matches"] = new JArray(resolution.Matches.Select(ToJson)),
            ["ambiguities"] = new JArray(resolution.Ambiguities.Select(ToJson)),
            ["safeToUseCanonicalText"] = resolution.Ambiguities.Count == 0,
            ["isTruncated"] = resolution.IsTruncated
        };
        return WithAgentHelp(result, GlossaryAgentHelp(resolution.Ambiguities.Count == 0 ? "Use canonicalText for the next read-only project query." : "Ask the user to select a canonical meaning before continuing."));
    }

    /// <summary>
    /// Normalizes the optional locale. A missing, non-string or blank value returns "*", and for
    /// example " en_US " becomes "en-us".
    /// </summary>
    private static string ReadLocale(JObject arguments)
    {
        string? raw = arguments["locale"]?.Type == JTokenType.String ? arguments["locale"]!.Value<string>()?.Trim() : null;
        if (string.IsNullOrWhiteSpace(raw)) return "*";
        // The trimmed value may have at most 16 characters, each a letter, a digit, a hyphen or an
        // underscore; anything else throws ArgumentException.
        if (raw.Length > 16 || raw.Any(character => !char.IsLetterOrDigit(character) && character is not '-' and not '_')) throw new ArgumentException("locale must be a valid short IETF locale.");
        return raw.Replace('_', '-').ToLowerInvariant();
    }

    /// <summary>
    /// Rejects any argument whose name is not in the allowed list, using an ordinal, case-sensitive
    /// comparison; an empty object always passes.
    /// </summary>
    private static void EnsureOnly(JObject arguments, params string[] allowed)
    {
        if (arguments.Properties().Any(property => !allowed.Contains(property.Name, StringComparer.Ordinal))) throw new ArgumentException("Unknown project-glossary argument.");
    }

    /// <summary>
    /// Scope and kind are written as enum names via ToString, not as numbers.
    /// </summary>
    private static JObject ToJson(ProjectGlossaryMatch item) => new()
    {
        ["entryId"] = item.EntryId,
        ["scope"] = item.ScopeKind.ToString(),
        ["kind"] = item.Kind.ToString(),
        ["alias"] = item.Alias,
        ["canonicalTerm"] = item.CanonicalTerm,
        ["description"] = item.Description,
        ["contentVersion"] = item.ContentVersion,
        ["sourceId"] = item.SourceId
    };

    /// <summary>
    /// Copies an ambiguous alias with all of its competing canonical terms and entry IDs, in the
    /// order the resolution supplied them.
    /// </summary>
    private static JObject ToJson(ProjectGlossaryAmbiguity item) => new()
    {
        ["alias"] = item.Alias,
        ["canonicalTerms"] = new JArray(item.CanonicalTerms),
        ["entryIds"] = new JArray(item.EntryIds)
    };
}
