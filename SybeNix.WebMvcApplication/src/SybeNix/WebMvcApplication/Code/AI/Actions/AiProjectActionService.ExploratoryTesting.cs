/*
 * Turns AI action requests for defect status refreshes, test-case dependency rules,
 * exploratory-testing sessions and finding conversions into stored previews, then carries them out
 * on commit. Each Prepare method checks the JSON arguments, asks the domain service whether the
 * change is possible, and hands `_previewStore` a draft holding the actor, action id, idempotency
 * key, normalized arguments, a target fingerprint and preview JSON. The Commit methods read the
 * arguments back from that draft, check them again against current state, and only then write. The
 * replay validators check that a stored result still points at an object the user can reach.
 * Domain failures become `AiActionException` codes, with `UnauthorizedAccessException` reported as
 * NotFound.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Builds a preview of pulling a linked defect's external state, without writing anything. The
    /// preview marks the change as reversible and needing an explicit commit.
    /// </summary>
    private AiActionPreviewHandle PrepareDefectStatus(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        // Names the only three properties this action reads, before any value is read from them.
        EnsureProperties(
            arguments,
            "parentKind",
            "parentId",
            "linkId");
        var (kind, parentId) = ReadDefectLinkOwner(arguments);
        var linkId = ReadPositiveId(arguments, "linkId");
        var plan = ExecuteDefectWorkflowCall(
            () => DefectWorkflowService.PrepareStatusRefresh(
                project,
                user,
                kind,
                parentId,
                linkId),
            "prepare-status");
        ThrowForDefectWorkflowCode(plan.Code, false);
        // Ordinal comparison, so states differing only in case count as a change. Example: "Open"
        // before and "Closed" outside gives one status entry and affectedObjectCount 1. Equal
        // states give an empty changes array and "unchanged" true.
        var changed = !string.Equals(
            plan.BeforeState,
            plan.ExternalState,
            StringComparison.Ordinal);
        // The stored arguments are the parsed kind and ids rather than the raw request. The
        // fingerprint comes from the plan. A null external state appears as an empty string in the
        // summary but stays null in the change entry.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.defect.status.refresh",
            key,
            new JObject
            {
                ["parentKind"] = kind,
                ["parentId"] = parentId,
                ["linkId"] = linkId
            },
            DefectWorkflowService.FingerprintStatus(project, user, plan),
            new JObject
            {
                ["summary"] = AiActionLocalization.PreviewRefreshDefectStatus(
                    plan.Link.AlternativeIssueIDIntelligent,
                    plan.BeforeState,
                    plan.ExternalState ?? string.Empty),
                ["operation"] = "refresh-defect-status",
                ["entityType"] = "defect-link",
                ["itemId"] = linkId,
                ["parentKind"] = kind,
                ["title"] = plan.Link.AlternativeIssueIDIntelligent,
                ["changes"] = changed
                    ? new JArray(new JObject
                    {
                        ["field"] = "status",
                        ["before"] = plan.BeforeState,
                        ["after"] = plan.ExternalState
                    })
                    : new JArray(),
                ["affectedObjectCount"] = changed ? 1 : 0,
                ["riskClass"] = nameof(AiActionRiskClass.ReversibleProductWrite),
                ["requiresExplicitCommit"] = true,
                ["unchanged"] = !changed
            },
            PreviewLifetime));
    }

    /// <summary>
    /// Flattens a defect creation plan into argument JSON: owner kind and id, fields as key/value
    /// pairs, and attachment ids.
    /// </summary>
    private static JObject CreateDefectArguments(DefectCreatePlan plan) => new()
    {
        ["parentKind"] = plan.Owner.Kind,
        ["parentId"] = plan.Owner.Object.ID,
        ["fields"] = new JArray(plan.Fields.Select(item => new JObject
        {
            ["key"] = item.Key,
            ["value"] = item.Value
        })),
        ["attachmentIds"] = new JArray(plan.Attachments.Select(item => item.ID))
    };

    /// <summary>
    /// Shapes comment arguments with the same parentKind/parentId/linkId keys the defect status
    /// action uses, plus the comment text and attachment ids.
    /// </summary>
    private static JObject CreateCommentArguments(
        string kind,
        int parentId,
        int linkId,
        string comment,
        IEnumerable<int> attachmentIds) => new()
        {
            ["parentKind"] = kind,
            ["parentId"] = parentId,
            ["linkId"] = linkId,
            ["comment"] = comment,
            ["attachmentIds"] = new JArray(attachmentIds)
        };

    /// <summary>
    /// Validates a new dependency rule and stores a preview whose fingerprint covers the source and
    /// target test cases.
    /// </summary>
    private AiActionPreviewHandle PrepareTestCaseDependencySetRule(
        Project project,
        User user,
        AiActionActorBinding actor,
        string idempotencyKey,
        JObject arguments)
    {
        EnsureProperties(arguments, "testCaseId", "dependencyId", "rule");
        var testCaseId = ReadPositiveId(arguments, "testCaseId");
        var dependencyId = ReadPositiveId(arguments, "dependencyId");
        // The rule must be a JSON integer token, not a numeric string. long.TryParse rejects
        // integers too large for a long, and the range check keeps only 0, 1 and 2. So "1", 3 and
        // -1 all fail with InvalidRequest.
        if (arguments["rule"]?.Type != JTokenType.Integer ||
            !long.TryParse(arguments["rule"]!.ToString(), out var ruleValue) || ruleValue is < 0 or > 2)
        {
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }
        // Converting to int is safe here because the value was already limited to 0–2.
        var rule = arguments["rule"]!.Value<int>();
        var result = TestCaseDependencyMutationService.ValidateRule(
            project,
            user,
            testCaseId,
            dependencyId,
            rule);
        // Any failed validation ends here, so the preview is built only from a successful result
        // with Source, Target and Dependency set.
        if (!result.IsSuccess) ThrowForTestCaseDependencyCode(result.Code);
        // The single change entry is always present, showing current and requested rule names even
        // when they match. affectedObjectCount and "unchanged" follow IsChanged instead.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.test-case.dependency.set-rule",
            idempotencyKey,
            new JObject
            {
                ["testCaseId"] = testCaseId,
                ["dependencyId"] = dependencyId,
                ["rule"] = rule
            },
            TestCaseDependencyMutationService.Fingerprint(project, result.Source, result.Target),
            new JObject
            {
                ["summary"] = result.Source.TitleIntelligent + ": " +
                    SybeNix.WebMvcApplication.Localization.TestPrerequisiteRes.Rule,
                ["operation"] = "set-rule",
                ["entityType"] = "test-case-dependency",
                ["itemId"] = dependencyId,
                ["testCaseId"] = testCaseId,
                ["targetTestCaseId"] = result.Target.ID,
                ["changes"] = new JArray(new JObject
                {
                    ["field"] = "rule",
                    ["before"] = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns
                        .PlannedTestCases.TestPrerequisiteEvaluator.GetRuleDisplayName(result.Dependency.Rule),
                    ["after"] = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns
                        .PlannedTestCases.TestPrerequisiteEvaluator.GetRuleDisplayName((SybeNix.Runtime.Code
                            .BusinessLogic.TestUnitsAndCases.TestCases.TestCaseDependencyRule)rule)
                }),
                ["affectedObjectCount"] = result.IsChanged ? 1 : 0,
                ["requiresExplicitCommit"] = true,
                ["riskClass"] = nameof(AiActionRiskClass.ReversibleProductWrite),
                ["unchanged"] = !result.IsChanged
            },
            PreviewLifetime));
    }

    /// <summary>
    /// Commits a previewed rule change. The draft arguments were validated at prepare time, so they
    /// are read directly as ints.
    /// </summary>
    private static JObject CommitTestCaseDependencySetRule(
        Project project,
        User user,
        AiActionPreviewDraft draft)
    {
        var testCaseId = draft.Arguments["testCaseId"]!.Value<int>();
        var dependencyId = draft.Arguments["dependencyId"]!.Value<int>();
        var rule = draft.Arguments["rule"]!.Value<int>();
        // Validates again against current data, because the dependency or its test cases may have
        // changed or become unreachable since the preview.
        var fresh = TestCaseDependencyMutationService.ValidateRule(
            project,
            user,
            testCaseId,
            dependencyId,
            rule);
        if (!fresh.IsSuccess) ThrowForTestCaseDependencyCode(fresh.Code);
        // Compares the fresh fingerprint with the one stored at prepare time, so a structural
        // change in between stops the commit before SetRule runs.
        EnsureStructureUnchanged(
            TestCaseDependencyMutationService.Fingerprint(project, fresh.Source, fresh.Target),
            draft.TargetFingerprint);

        var result = TestCaseDependencyMutationService.SetRule(
            project,
            user,
            testCaseId,
            dependencyId,
            rule);
        // SetRule returns its own result code, so a failure during the write is reported even
        // after validation passed.
        if (!result.IsSuccess) ThrowForTestCaseDependencyCode(result.Code);

        var response = DependencyCommitResult(
            project,
            result,
            dependencyId,
            SybeNix.WebMvcApplication.Localization.TestPrerequisiteRes.Rule + ": " +
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
                .TestPrerequisiteEvaluator.GetRuleDisplayName((SybeNix.Runtime.Code
                    .BusinessLogic.TestUnitsAndCases.TestCases.TestCaseDependencyRule)rule));
        // Adds the numeric rule next to the localized message that DependencyCommitResult builds.
        response["rule"] = rule;
        return response;
    }

    /// <summary>
    /// Parses arguments for the four exploratory actions into one ExploratoryAction record. The
    /// action id picks the required property set. Any id other than create, edit-planned or
    /// transition is treated as adding an entry. Fields that do not belong to the action get
    /// Guid.Empty, 0, "" or default. Evidence is read for every id and is null when absent.
    /// </summary>
    private static ExploratoryAction ReadExploratoryAction(string id, JObject args)
    {
        var create = id == "project.exploratory-testing.create";
        var editPlanned = id == "project.exploratory-testing.edit-planned";
        var transition = id == "project.exploratory-testing.transition";
        EnsureProperties(args, create
            ? new[] { "requestId", "testPlanId", "title", "charter", "timeboxMinutes" }
            : editPlanned
                ? new[] { "requestId", "sessionId", "expectedRevision", "title", "charter", "timeboxMinutes" }
                : transition
                    ? new[] { "requestId", "sessionId", "expectedRevision", "transition", "summary" }
                    : new[] { "requestId", "sessionId", "expectedRevision", "kind", "text", "evidence" });
        // Limits: revision 0 to long.MaxValue, test plan 1 to int.MaxValue (so the int cast cannot
        // overflow), timebox 1 to 480 minutes, title 200 and charter, summary and text 8000
        // characters. Only transition's summary may be missing. Entry kinds are narrowed to Note,
        // Question and Finding.
        return new ExploratoryAction(
            ReadExploratoryGuid(args, "requestId"),
            create ? Guid.Empty : ReadExploratoryGuid(args, "sessionId"),
            create ? 0 : ReadExploratoryNumber(args, "expectedRevision", 0, long.MaxValue),
            create
                ? (int)ReadExploratoryNumber(args, "testPlanId", 1, int.MaxValue)
                : 0,
            create || editPlanned ? ReadExploratoryText(args, "title", 200) : "",
            create || editPlanned ? ReadExploratoryText(args, "charter", 8000) : "",
            create || editPlanned
                ? (int)ReadExploratoryNumber(args, "timeboxMinutes", 1, 480)
                : 0,
            transition
                ? ReadExploratoryEnum<ExploratoryTransition>(args, "transition")
                : default,
            transition
                ? ReadExploratoryText(args, "summary", 8000, true)
                : "",
            create || editPlanned || transition
                ? default
                : ReadExploratoryEnum<ExploratoryEntryKind>(
                    args,
                    "kind",
                    "Note",
                    "Question",
                    "Finding"),
            create || editPlanned || transition
                ? ""
                : ReadExploratoryText(args, "text", 8000),
            ReadExploratoryEvidence(args));
    }

    /// <summary>
    /// Accepts only a JSON string in the hyphenated "D" format. Braced or unhyphenated forms and
    /// the all-zero GUID are rejected.
    /// </summary>
    private static Guid ReadExploratoryGuid(JObject args, string key)
    {
        if (args[key]?.Type != JTokenType.String ||
            !Guid.TryParseExact(args.Value<string>(key), "D", out var id) || id == Guid.Empty)
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        return id;
    }

    private static long ReadExploratoryNumber(JObject args, string key, long min, long max)
    {
        // Requires an integer token. long.TryParse rejects JSON integers beyond long range, and
        // min and max are both inclusive.
        if (args[key]?.Type != JTokenType.Integer ||
            !long.TryParse(args[key]!.ToString(), out var value) || value < min || value > max)
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        return value;
    }

    private static string ReadExploratoryText(
        JObject args,
        string key,
        int max,
        bool optional = false)
    {
        // An optional key that is absent yields "". A present key must still be a string.
        if (optional && args[key] == null) return "";
        if (args[key]?.Type != JTokenType.String)
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        var value = args.Value<string>(key)!;
        // Length is counted in UTF-16 code units, so for example 8000 allows exactly 8000 chars.
        if (value.Length > max) throw new AiActionException(AiActionErrorCode.InvalidRequest);
        return value;
    }

    /// <summary>
    /// Reads an enum from its exact name, at most 30 characters. Matching is ordinal and
    /// case-sensitive against Enum.GetNames. Numeric text such as "1", which Enum.Parse alone would
    /// accept, is therefore rejected. A non-empty allowed list narrows the names further.
    /// </summary>
    private static T ReadExploratoryEnum<T>(
        JObject args,
        string key,
        params string[] allowed)
        where T : struct, Enum
    {
        var value = ReadExploratoryText(args, key, 30);
        if (!Enum.GetNames<T>().Contains(value, StringComparer.Ordinal) ||
            allowed.Length > 0 && !allowed.Contains(value, StringComparer.Ordinal))
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        return Enum.Parse<T>(value);
    }

    /// <summary>
    /// Returns null when no evidence is sent. Otherwise the value must be an object with a file
    /// name of up to 255 characters and base64 content.
    /// </summary>
    private static ExploratoryEvidenceInput? ReadExploratoryEvidence(JObject args)
    {
        if (args["evidence"] == null) return null;
        if (args["evidence"] is not JObject item)
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        EnsureProperties(item, "fileName", "contentBase64");
        var fileName = ReadExploratoryText(item, "fileName", 255);
        var base64 = ReadExploratoryText(item, "contentBase64", 699052);
        // The decoded content must fit this 524288-byte buffer. TryFromBase64String returns false
        // for oversized or malformed input, and an empty string decodes to 0 bytes, which the
        // count check rejects.
        var buffer = new byte[524288];
        if (!Convert.TryFromBase64String(base64, buffer, out var count) || count <= 0)
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        // Copies only the decoded bytes, so the evidence array is exactly count bytes long.
        return new ExploratoryEvidenceInput(fileName, buffer.AsSpan(0, count).ToArray());
    }

    /// <summary>
    /// Ordinal membership test against the exploratory capability write list.
    /// </summary>
    private static bool IsExploratoryWrite(string id) => ExploratoryTestingCapabilities.Writes
        .Contains(id, StringComparer.Ordinal);

    /// <summary>
    /// Checks an exploratory action through the service without writing, then stores a preview. The
    /// draft's fingerprint is the expected revision as invariant text, so a create stores "0".
    /// </summary>
    private AiActionPreviewHandle PrepareExploratory(
        string id,
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        var action = ReadExploratoryAction(id, arguments);
        var service = new ExploratoryTestingService(project, user);
        try
        {
            action.Validate(service, id);
            // The preview shows a deep copy of the arguments in which base64 evidence is replaced
            // by file name, byte length and SHA-256 hex. The draft itself keeps the original
            // arguments so commit can decode the content again.
            var target = (JObject)arguments.DeepClone();
            if (action.Evidence != null)
                target["evidence"] = new JObject
                {
                    ["fileName"] = action.Evidence.FileName,
                    ["length"] = action.Evidence.Bytes.Length,
                    ["sha256"] = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(action.Evidence.Bytes))
                };
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                id,
                key,
                arguments,
                action.Revision.ToString(CultureInfo.InvariantCulture),
                new JObject
                {
                    ["operation"] = id,
                    ["requiresExplicitCommit"] = true,
                    ["changes"] = target,
                    ["affectedObjectCount"] = 1
                },
                PreviewLifetime));
        }
        catch (UnauthorizedAccessException exception)
        {
            // Access failures are reported as NotFound.
            throw new AiActionException(AiActionErrorCode.NotFound, exception);
        }
        catch (ExploratoryTestingException exception)
        {
            throw ExploratoryActionError(exception);
        }
    }

    /// <summary>
    /// Reads the action again from the stored arguments and sends it to the matching service call,
    /// passing the request id, expected revision and fields gathered at prepare time.
    /// </summary>
    private static JObject CommitExploratory(
        string id,
        Project project,
        User user,
        AiActionPreviewDraft draft)
    {
        var action = ReadExploratoryAction(id, draft.Arguments);
        var service = new ExploratoryTestingService(project, user);
        try
        {
            var detail = id switch
            {
                "project.exploratory-testing.create" =>
                    service.Create(action.RequestId, action.PlanId, action.Title, action.Charter, action.Timebox),
                "project.exploratory-testing.edit-planned" =>
                    service.EditPlanned(action.SessionId, action.Revision, action.RequestId, action.Title, action.Charter, action.Timebox),
                "project.exploratory-testing.transition" =>
                    service.Transition(action.SessionId, action.Revision, action.RequestId, action.Transition, action.Summary),
                _ => service.AddEntry(action.SessionId, action.Revision, action.RequestId, action.Kind, action.Text, action.Evidence)
            };
            // Every branch returns a session detail, so the response always names the session id
            // and serializes the whole detail.
            return new JObject
            {
                ["entityType"] = "exploratory-session",
                ["itemId"] = detail.Session.Id,
                ["session"] = JObject.FromObject(detail)
            };
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new AiActionException(AiActionErrorCode.NotFound, exception);
        }
        catch (ExploratoryTestingException exception)
        {
            throw ExploratoryActionError(exception);
        }
    }

    /// <summary>
    /// RevisionConflict and RequestConflict become Conflict. Any other service code becomes
    /// InvalidRequest.
    /// </summary>
    private static AiActionException ExploratoryActionError(ExploratoryTestingException exception)
        => new(exception.Code is "RevisionConflict" or "RequestConflict"
            ? AiActionErrorCode.Conflict
            : AiActionErrorCode.InvalidRequest, exception);

    /// <summary>
    /// Checks a stored exploratory result by loading the session named in its itemId. A missing or
    /// unreachable session raises the same mapped errors as the original action.
    /// </summary>
    private static void ValidateExploratoryReplay(
        Project project,
        User user,
        JObject result)
    {
        try
        {
            new ExploratoryTestingService(project, user)
                .Get(Guid.Parse(result["itemId"]!.ToString()));
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new AiActionException(AiActionErrorCode.NotFound, exception);
        }
        catch (ExploratoryTestingException exception)
        {
            throw ExploratoryActionError(exception);
        }
    }
    /// <summary>
    /// Asks the service for a conversion preview. The draft stores arguments rebuilt from the
    /// service's normalized draft and the service's own fingerprint, rather than the raw input.
    /// </summary>
    private AiActionPreviewHandle PrepareFindingConversion(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        try
        {
            var preview = new ExploratoryTestingService(project, user)
                .PreviewFindingConversion(ReadFindingConversion(arguments));
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                "project.exploratory-testing.convert-finding",
                key,
                FindingConversionArguments(preview.Draft),
                preview.Fingerprint,
                new JObject
                {
                    ["operation"] = "project.exploratory-testing.convert-finding",
                    ["entityType"] = "test-case",
                    ["requiresExplicitCommit"] = true,
                    ["changes"] = JObject.FromObject(preview),
                    ["affectedObjectCount"] = 1
                },
                PreviewLifetime));
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new AiActionException(AiActionErrorCode.NotFound, exception);
        }
        catch (ExploratoryTestingException exception)
        {
            throw FindingConversionError(exception);
        }
    }

    /// <summary>
    /// Passes the stored fingerprint to the service with the request, so the conversion works from
    /// the state captured at preview time.
    /// </summary>
    private static JObject CommitFindingConversion(
        Project project,
        User user,
        AiActionPreviewDraft draft)
    {
        try
        {
            var result = new ExploratoryTestingService(project, user)
                .ConvertFindingToTestCase(
                    ReadFindingConversion(draft.Arguments),
                    draft.TargetFingerprint);
            var response = new JObject
            {
                ["entityType"] = "test-case",
                ["conversion"] = JObject.FromObject(result)
            };
            // itemId and the test library link are added only when the result has a target test
            // case.
            if (result.Target is { } target)
            {
                response["itemId"] = target.TestCaseId;
                response["url"] = "/project/test-library/case/" + target.TestCaseId.ToString();
            }
            return response;
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new AiActionException(AiActionErrorCode.NotFound, exception);
        }
        catch (ExploratoryTestingException exception)
        {
            throw FindingConversionError(exception);
        }
    }

    /// <summary>
    /// Checks a stored conversion receipt against current data. A missing "conversion" entry is
    /// InvalidRequest.
    /// </summary>
    private static void ValidateFindingConversionReplay(
        Project project,
        User user,
        AiActionPreviewDraft draft,
        JObject result)
    {
        try
        {
            var request = ReadFindingConversion(draft.Arguments);
            var context = new ExploratoryTestingService(project, user)
                .GetFindingConversionContext(request.SessionId, request.EntryId, null, 0, 50, null);
            var receipt = result["conversion"]?.ToObject<ExploratoryFindingConversionReceipt>()
                ?? throw new AiActionException(AiActionErrorCode.InvalidRequest);
            // With && binding tighter than ||, this fails when the session or entry differs, or
            // when the receipt has a target and the current existing target is missing or differs
            // in id or unique id. A receipt without a target is checked only on session and entry.
            if (receipt.SessionId != request.SessionId
                || receipt.EntryId != request.EntryId
                || receipt.Target is { } target
                && (context.ExistingTarget?.TestCaseId != target.TestCaseId
                    || context.ExistingTarget.TestCaseUniqueId != target.TestCaseUniqueId))
                throw new AiActionException(AiActionErrorCode.NotFound);
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new AiActionException(AiActionErrorCode.NotFound, exception);
        }
        catch (ExploratoryTestingException exception)
        {
            throw FindingConversionError(exception);
        }
    }
}
