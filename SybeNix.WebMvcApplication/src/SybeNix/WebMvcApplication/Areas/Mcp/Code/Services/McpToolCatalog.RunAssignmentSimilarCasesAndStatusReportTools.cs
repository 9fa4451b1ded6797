/*
 * Defines the MCP tool descriptors for assigning planned test cases, reading plan workload,
 * handing over runs, finding similar test cases, managing recurring status reports and creating or
 * revoking status links, and ranks the visible descriptors against a free-text query. Each
 * descriptor carries a JSON Schema for its input, built from small helpers that return a new
 * JObject on every call. Search normalizes the query, splits it into terms, has Score rate every
 * tool that GetTools returns for the access context, and keeps the best matches.
 * NormalizeSearchText folds the query and the tool text into one form so the two sides compare
 * alike.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

/// <summary>
/// Stores and searches the functions that an AI agent may discover.
/// </summary>
public sealed partial class McpToolCatalog
{
    /// <summary>
    /// Builds the write tool that sets or clears the assignee of explicitly listed planned cases.
    /// Both keys are required, but recipientUserId may be null to clear. Selection holds 1 to 500
    /// items, and each item needs caseId, runId and an expected snapshot. The snapshot is either
    /// null or an object with all three of userId, assignedUtc and assignedByUserId. The
    /// assignedUtc pattern needs a four-digit year, a T separator, one to seven optional fractional
    /// digits and a trailing Z, so an offset such as +00:00 fails.
    /// </summary>
    private static McpToolDefinition CreateRunAssignTool()
    {
        return new McpToolDefinition
        {
            Name = "garravio_run_assign",
            Title = "Assign planned test cases / Geplante Testfälle zuweisen",
            Domain = "project.test-execution",
            Description = "Assigns or clears the assignee of explicitly selected planned test cases in open runs. All changes are committed together.",
            CapabilityId = "project.test-run.assign",
            RequiresProject = true,
            RequiresWriteAccess = true,
            ReadOnly = false,
            RelatedFunctions = ["garravio_project_action_context", "garravio_run_workload_read", "garravio_my_work_read"],
            AgentHelp = new McpAgentHelp { Description = "Read garravio_project_action_context with capabilityId project.test-run.assign, itemKind test-run and itemId for each run. Copy the selected Cases' IDs and current Assignment into selection, using the input field names and preserving the exact UTC timestamp. Send null for an unassigned snapshot or to clear the recipient. Prompt for the intended cases and recipient before changing assignments." },
            InputSchema = new JObject {
                ["type"] = "object",
                ["additionalProperties"] = false,
                ["properties"] = new JObject {
                    ["recipientUserId"] = AssignmentNullable(HandoverInteger(1)),
                    ["selection"] = new JObject {
                        ["type"] = "array", ["minItems"] = 1, ["maxItems"] = 500,
                        ["items"] = new JObject {
                            ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("caseId", "runId", "expected"),
                            ["properties"] = new JObject {
                                ["caseId"] = HandoverInteger(1), ["runId"] = HandoverInteger(1),
                                ["expected"] = AssignmentNullable(new JObject {
                                    ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("userId", "assignedUtc", "assignedByUserId"),
                                    ["properties"] = new JObject {
                                        ["userId"] = HandoverInteger(1),
                                        ["assignedUtc"] = new JObject { ["type"] = "string", ["pattern"] = @"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}(\.\d{1,7})?Z$", ["description"] = "Exact UTC timestamp from the current assignment, including fractional digits." },
                                        ["assignedByUserId"] = HandoverInteger(1),
                                    },
                                }),
                            },
                        },
                    },
                },
                ["required"] = new JArray("recipientUserId", "selection"),
            },
        };
    }

    /// <summary>
    /// Wraps a schema in oneOf with a null type so that the value may be JSON null. The two
    /// branches never overlap, so exactly one of them matches. A key wrapped this way must still be
    /// present when its parent lists it as required.
    /// </summary>
    private static JObject AssignmentNullable(JObject schema)
    {
        return new JObject { ["oneOf"] = new JArray(schema, new JObject { ["type"] = "null" }) };
    }

    /// <summary>
    /// Read-only tool whose only input is a planId of at least 1.
    /// </summary>
    private static McpToolDefinition CreateRunWorkloadReadTool()
    {
        return new McpToolDefinition
        {
            Name = "garravio_run_workload_read",
            Title = "Read test plan workload / Auslastung am Testplan lesen",
            Domain = "project.test-execution",
            Description = "Counts visible planned cases by assignee and status across open runs in a test plan.",
            CapabilityId = "project.test-run.workload.read",
            RequiresProject = true,
            ReadOnly = true,
            RelatedFunctions = ["garravio_run_assign", "garravio_my_work_read"],
            InputSchema = new JObject { ["type"] = "object", ["additionalProperties"] = false, ["properties"] = new JObject { ["planId"] = HandoverInteger(1) }, ["required"] = new JArray("planId") },
        };
    }

    /// <summary>
    /// The ids must be at least 1, but expectedRevision allows 0. All three keys are required.
    /// </summary>
    private static McpToolDefinition CreateRunHandoverTool()
    {
        return new McpToolDefinition
        {
            Name = "garravio_run_handover",
            Title = "Hand over a test run / Testlauf übergeben",
            Domain = "project.test-execution",
            Description = "Assigns the open run to an eligible tester and attempts to send its link by project email.",
            CapabilityId = "project.test-run.handover",
            RequiresProject = true,
            RequiresWriteAccess = true,
            ReadOnly = false,
            RelatedFunctions = ["garravio_project_action_context", "garravio_my_work_read"],
            AgentHelp = new McpAgentHelp { Description = "First read garravio_project_action_context with capabilityId project.test-run.handover, itemKind test-run and itemId. Use the returned Revision and selected Recipients.Id." },
            InputSchema = new JObject {
                ["type"] = "object",
                ["additionalProperties"] = false,
                ["properties"] = new JObject {
                    ["runId"] = HandoverInteger(1),
                    ["recipientUserId"] = HandoverInteger(1),
                    ["expectedRevision"] = HandoverInteger(0),
                },
                ["required"] = new JArray("runId", "recipientUserId", "expectedRevision"),
            },
        };
    }

    /// <summary>
    /// Integer schema bounded by int.MaxValue, shared by the assign, workload and handover tools.
    /// The status-report helper ReportInteger uses long.MaxValue instead.
    /// </summary>
    private static JObject HandoverInteger(int minimum)
    {
        return new JObject { ["type"] = "integer", ["minimum"] = minimum, ["maximum"] = int.MaxValue };
    }

    /// <summary>
    /// Returns the visible functions whose name, title, description, domain,
    /// keywords, or related function names match the user's request.
    /// </summary>
    public IReadOnlyList<McpToolDefinition> Search(string? query, int limit, McpAccessContext? context = null)
    {
        // The query is normalized before splitting, so "Run_Assign" becomes the two terms "run"
        // and "assign". A null or blank query returns an empty list.
        query = NormalizeSearchText(query);
        if (string.IsNullOrWhiteSpace(query))
            return Array.Empty<McpToolDefinition>();

        // Only the space character separates terms, and TrimEntries removes other whitespace from
        // each term's edges.
        string[] terms = query.Split(
            ' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (terms.Length == 0)
            return Array.Empty<McpToolDefinition>();

        // Tools that score zero are dropped. The rest come highest score first, with ties ordered
        // by name. The limit is clamped to 1..50, so 0 or a negative value still yields one tool
        // and 200 yields at most 50.
        return GetTools(context)
            .Select(tool => new { Tool = tool, Score = Score(tool, terms) })
            .Where(item => item.Score > 0)
            .OrderByDescending(item => item.Score)
            .ThenBy(item => item.Tool.Name)
            .Take(Math.Clamp(limit, 1, 50))
            .Select(item => item.Tool)
            .ToArray();
    }

    /// <summary>
    /// Normalizes a label for search by removing accents and diacritics and
    /// unifying interpunction and case.
    /// </summary>
    public static string NormalizeSearchText(string? text)
    {
        // A null or whitespace-only input becomes the empty string, which Search treats as no
        // query.
        if (string.IsNullOrWhiteSpace(text))
            return string.Empty;

        // Lower-casing comes first so that Ä becomes ä. The umlauts are then spelled out before
        // FormD decomposition. Done the other way round, "Testfälle" would lose its diaeresis and
        // become "testfalle" rather than "testfaelle".
        string normalized = text.Trim()
            .ToLowerInvariant()
            .Replace("ä", "ae")
            .Replace("ö", "oe")
            .Replace("ü", "ue")
            .Replace("ß", "ss")
            .Normalize(NormalizationForm.FormD);
        var builder = new StringBuilder(normalized.Length);
        // FormD splits an accented letter into its base letter plus a combining mark. Dropping
        // NonSpacingMark characters turns "é" into "e" while other characters pass through
        // unchanged.
        foreach (char character in normalized)
        {
            UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(character);
            if (category != UnicodeCategory.NonSpacingMark)
                builder.Append(character);
        }

        // Underscores and hyphens become spaces only after diacritics are stripped, so a
        // snake_case function name like "garravio_run_assign" normalizes to "garravio run assign" and each
        // of its words can match a separate search term.
        return builder.ToString().Replace('_', ' ').Replace('-', ' ');
    }

    /// <summary>
    /// Rates one tool against all terms. The haystack joins the name, title, description, domain,
    /// keywords and related function names, normalized the same way as the query. Each term is
    /// scored on its own, so a repeated term counts twice.
    /// </summary>
    private static int Score(McpToolDefinition tool, string[] terms)
    {
        string haystack = NormalizeSearchText(string.Join(
            ' ',
            tool.Name,
            tool.Title,
            tool.Description,
            tool.Domain,
            string.Join(' ', tool.Keywords),
            string.Join(' ', tool.RelatedFunctions)));
        int score = 0;

        foreach (string term in terms)
        {
            // Name hits are exclusive: a term earns either 100 for an exact name match or 30 for a
            // substring of the normalized name. The haystack bonus below is added independently.
            // For "run assign" against garravio_run_assign, each term earns 30 plus 10, giving 80.
            if (tool.Name.Equals(term, StringComparison.OrdinalIgnoreCase))
                score += 100;
            else if (NormalizeSearchText(tool.Name).Contains(term, StringComparison.OrdinalIgnoreCase))
                score += 30;

            // Matching here is by substring, and related function names are part of the haystack.
            // So "assign" adds 10 to garravio_run_workload_read through its related
            // garravio_run_assign, even though its own name lacks the word.
            if (haystack.Contains(term, StringComparison.OrdinalIgnoreCase))
                score += 10;
        }

        return score;
    }

    /// <summary>
    /// Takes a draft title of 3 to 250 characters. ReadOnly, RequiresWriteAccess and
    /// RelatedFunctions are not set, so they keep the model's defaults.
    /// </summary>
    private static McpToolDefinition CreateSimilarCasesTool()
    {
        return new McpToolDefinition
        {
            Name = "garravio_library_similar_cases_read",
            Title = "Find similar test cases / Ähnliche Testfälle finden",
            Description = "Checks a draft title for up to five similar test cases visible to the authenticated project user.",
            Domain = "project.test-library",
            CapabilityId = "project.test-library.similar-cases.read",
            RequiresProject = true,
            InputSchema = new JObject
            {
                ["type"] = "object",
                ["required"] = new JArray("title"),
                ["additionalProperties"] = false,
                ["properties"] = new JObject
                {
                    ["title"] = new JObject
                    {
                        ["type"] = "string",
                        ["minLength"] = 3,
                        ["maxLength"] = 250,
                    },
                },
            },
        };
    }


    /// <summary>
    /// Builds the read, set and stop schedule tools through StatusReportTool. The read schema lists
    /// no required keys, so scheduleId may be omitted. Set is a oneOf whose branches are told apart
    /// by the const mode. Preview requires mode, idempotencyKey, targetKind, targetId and
    /// configuration, with scheduleId and revision optional. Confirm accepts only mode and
    /// previewToken. Both branches forbid extra properties, so a confirm payload carrying preview
    /// fields matches neither branch. Stop requires scheduleId and revision.
    /// </summary>
    private static McpToolDefinition[] StatusReportTools() => [
        StatusReportTool("read", "Read recurring status reports / Regelmäßige Statusberichte lesen", "List your subscriptions, or read one by scheduleId. A personal project key with current sharing rights is required.", "project.status-report-schedule.read", false, ReportObject(new JObject { ["scheduleId"] = ReportInteger() })),
        StatusReportTool("set", "Set up a recurring status report / Regelmäßigen Statusbericht einrichten", "Preview a create or edit without changing its schedule. After explicit approval, confirm with only the previewToken and mode. To edit, send the scheduleId and revision together. Keep the idempotencyKey for retries of the same preview.", "project.status-report-schedule.set", true, new JObject { ["type"] = "object", ["oneOf"] = new JArray(new object[] {
            ReportObject(new JObject { ["mode"] = new JObject { ["const"] = "preview" }, ["idempotencyKey"] = new JObject { ["type"] = "string", ["format"] = "uuid" }, ["targetKind"] = ReportEnum("run", "plan", "release"), ["targetId"] = ReportText(1, 36), ["scheduleId"] = ReportInteger(), ["revision"] = ReportInteger(), ["configuration"] = StatusReportConfigurationSchema() }, "mode", "idempotencyKey", "targetKind", "targetId", "configuration"),
            ReportObject(new JObject { ["mode"] = new JObject { ["const"] = "confirm" }, ["previewToken"] = ReportText(1, 100) }, "mode", "previewToken"),
        }) }),
        StatusReportTool("stop", "End a recurring status report / Regelmäßigen Statusbericht beenden", "End your subscription at the supplied revision and discard queued sends. A mail already accepted by SMTP can still arrive.", "project.status-report-schedule.stop", true, ReportObject(new JObject { ["scheduleId"] = ReportInteger(), ["revision"] = ReportInteger() }, "scheduleId", "revision")),
    ];

    /// <summary>
    /// Requires recipients, rhythm, time, timeZoneId and endMode. The schema does not tie endDate,
    /// weekday or monthDay to the chosen rhythm or endMode. There are 1 to 20 recipients of up to
    /// 254 characters each. Time is 24-hour HH:mm, so "07:30" passes and "24:00" fails. Weekday
    /// runs 0..6 and monthDay 1..31. The endDate pattern checks only the digit layout, not whether
    /// the date exists.
    /// </summary>
    internal static JObject StatusReportConfigurationSchema() => ReportObject(new JObject { ["recipients"] = new JObject { ["type"] = "array", ["minItems"] = 1, ["maxItems"] = 20, ["items"] = ReportText(1, 254) }, ["rhythm"] = ReportEnum("daily", "weekly", "monthly"), ["time"] = new JObject { ["type"] = "string", ["pattern"] = "^(?:[01][0-9]|2[0-3]):[0-5][0-9]$" }, ["timeZoneId"] = ReportText(1, 128), ["endMode"] = ReportEnum("date", "completed"), ["endDate"] = new JObject { ["type"] = "string", ["pattern"] = "^[0-9]{4}-[0-9]{2}-[0-9]{2}$" }, ["weekday"] = ReportInteger(0, 6), ["monthDay"] = ReportInteger(1, 31), ["includeErrors"] = new JObject { ["type"] = "boolean" }, ["includeFindings"] = new JObject { ["type"] = "boolean" }, ["attachment"] = ReportEnum("none", "html", "xlsx") }, "recipients", "rhythm", "time", "timeZoneId", "endMode");

    /// <summary>
    /// The write flag sets both RequiresWriteAccess and ReadOnly as opposites. RelatedFunctions
    /// holds the other two of the three schedule tools, found by filtering out this tool's own
    /// name, so "stop" relates to read and set.
    /// </summary>
    private static McpToolDefinition StatusReportTool(string operation, string title, string description, string capabilityId, bool write, JObject schema) => new()
    {
        Name = "garravio_status_report_schedule_" + operation, Title = title, Description = description, Domain = "project.status-sharing",
        CapabilityId = capabilityId, RequiresProject = true, RequiresWriteAccess = write, ReadOnly = !write, InputSchema = schema,
        RelatedFunctions = new[] { "garravio_status_report_schedule_read", "garravio_status_report_schedule_set", "garravio_status_report_schedule_stop" }.Where(name => name != "garravio_status_report_schedule_" + operation).ToArray(),
    };

    private static JObject ReportText(int min, int max) => new() { ["type"] = "string", ["minLength"] = min, ["maxLength"] = max };
    /// <summary>
    /// Defaults to the range 1..long.MaxValue. The weekday uses an explicit 0..6.
    /// </summary>
    private static JObject ReportInteger(long min = 1, long max = long.MaxValue) => new() { ["type"] = "integer", ["minimum"] = min, ["maximum"] = max };
    private static JObject ReportEnum(params string[] values) { var schema = new JObject { ["type"] = "string" }; schema["enum"] = new JArray(values); return schema; }
    /// <summary>
    /// With no required names, the schema gets an empty required array, so every property is
    /// optional.
    /// </summary>
    private static JObject ReportObject(JObject properties, params string[] required) => new() { ["type"] = "object", ["additionalProperties"] = false, ["properties"] = properties, ["required"] = new JArray(required) };

    /// <summary>
    /// One builder serves both status-link tools, and the create flag picks the name, text,
    /// capability, schema and the counterpart listed in RelatedFunctions.
    /// </summary>
    private static McpToolDefinition StatusShareTool(bool create)
    {
        // Create needs targetKind, targetId, validityDays and a uuid requestId. validityDays must
        // be exactly 7 or 30. includeErrors, includeFindings and recipientEmail are optional.
        // Revoke takes only a uuid shareId.
        JObject properties = create
            ? new JObject
            {
                ["targetKind"] = new JObject { ["type"] = "string", ["enum"] = new JArray("run", "plan", "release") },
                ["targetId"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 36 },
                ["validityDays"] = new JObject { ["type"] = "integer", ["enum"] = new JArray(7, 30) },
                ["requestId"] = new JObject { ["type"] = "string", ["format"] = "uuid" },
                ["includeErrors"] = new JObject { ["type"] = "boolean" },
                ["includeFindings"] = new JObject { ["type"] = "boolean" },
                ["recipientEmail"] = new JObject { ["type"] = "string", ["maxLength"] = 254 },
            }
            : new JObject { ["shareId"] = new JObject { ["type"] = "string", ["format"] = "uuid" } };
        // Both variants require write access and a project, and each lists the other as its
        // related function.
        return new McpToolDefinition
        {
            Name = create ? "garravio_share_link_create" : "garravio_share_link_revoke",
            Title = create ? "Create a status link / Statuslink erstellen" : "Revoke a status link / Statuslink widerrufen",
            Domain = "project.status-sharing",
            Description = create
                ? "Create a live, read-only guest link. Treat the URL returned once as a bearer secret. A failed email does not undo creation."
                : "Revoke a status link, including active guest sessions. Repeating revocation preserves its original timestamp.",
            CapabilityId = create ? "project.share-link.create" : "project.share-link.revoke",
            RequiresProject = true,
            RequiresWriteAccess = true,
            ReadOnly = false,
            RelatedFunctions = new[] { create ? "garravio_share_link_revoke" : "garravio_share_link_create" },
            InputSchema = new JObject
            {
                ["type"] = "object",
                ["additionalProperties"] = false,
                ["properties"] = properties,
                ["required"] = create ? new JArray("targetKind", "targetId", "validityDays", "requestId") : new JArray("shareId"),
            },
        };
    }
}
