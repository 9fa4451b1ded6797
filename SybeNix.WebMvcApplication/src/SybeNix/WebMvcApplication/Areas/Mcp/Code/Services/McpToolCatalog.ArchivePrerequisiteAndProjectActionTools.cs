/*
 * Builds the static MCP tool definitions for portable project archives, test prerequisite
 * assessment and the project-action workflow, each as an McpToolDefinition whose InputSchema is a
 * Newtonsoft JObject tree in JSON Schema form. Each factory method creates new arrays and new
 * schema objects on every call, so no instance is shared between callers. The action tools
 * describe a chain: staging a file yields an attachment reference, the context tool returns
 * current IDs and content, prepare returns a preview token, and commit consumes that token.
 * Capability lists, the base64 length ceiling and the project-selector schemas are shared members
 * of the partial class, so one value governs several tools at once.
 */
using Newtonsoft.Json.Linq;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services {
    /// <summary>Static contract metadata only; execution authority remains in GARRAVIO rules and gates.</summary>
    public sealed partial class McpToolCatalog {
        /// <summary>
        /// Returns the export and import archive tools. Both use the project.portable-archive
        /// domain but declare separate capability IDs. Export takes only a run ID. Import takes the
        /// encoded ZIP and an explicit confirmation flag.
        /// </summary>
        private static McpToolDefinition[] PortableArchiveTools() {
            // The export entry comes first and the import entry second. In the import entry,
            // confirmed is both required and const true, so a call that omits it or sends false
            // fails schema validation before anything runs. contentBase64 must be non-empty, and
            // its length is capped by ArchiveApiMaximumBase64Length, the same constant the staging
            // schema uses. The cap applies to the encoded text, not to the decoded bytes.
            return new McpToolDefinition[] {
                new McpToolDefinition {
                    // runId is required and bounded from 1 to int.MaxValue (2147483647), so any
                    // value that passes fits a 32-bit int. For example, 0, -5 and 2147483648 are
                    // all rejected. Because additionalProperties is false, no other key is
                    // accepted. Unlike the import entry, this definition sets neither
                    // RequiresWriteAccess nor ReadOnly, so both keep the defaults of
                    // McpToolDefinition.
                    Name = "garravio_project_archive_export",
                    Title = "Export a portable project archive",
                    Description = "Project administrator only. Export the project library, requirements and one finished run as a ZIP of up to 512 KiB. Use the Web client for larger archives.",
                    Domain = "project.portable-archive",
                    CapabilityId = "project.portable-archive.export",
                    RequiresProject = true,
                    InputSchema = new JObject {
                        ["type"] = "object",
                        ["additionalProperties"] = false,
                        ["required"] = new JArray("runId"),
                        ["properties"] = new JObject {
                            ["runId"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue }
                        }
                    }
                },
                new McpToolDefinition {
                    Name = "garravio_project_archive_import",
                    Title = "Import a portable project archive",
                    Description = "Import a verified portable ZIP into an empty project with explicit confirmation. A personal project administrator key is required. Limit 512 KiB. Returns ID mappings and omissions.",
                    Domain = "project.portable-archive",
                    CapabilityId = "project.portable-archive.import",
                    RequiresProject = true, RequiresWriteAccess = true, ReadOnly = false,
                    InputSchema = new JObject {
                        ["type"] = "object", ["additionalProperties"] = false, ["required"] = new JArray("contentBase64", "confirmed"),
                        ["properties"] = new JObject {
                            ["contentBase64"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = ArchiveApiMaximumBase64Length },
                            ["confirmed"] = new JObject { ["type"] = "boolean", ["const"] = true }
                        }
                    }
                }
            };
        }

        // Static assessment contract; dynamic prerequisite facts are computed by the server
        private static McpToolDefinition[] CreatePrerequisiteTools() {
            // Returns a single definition. Its only input, plannedVariantId, uses the same 1 to
            // int.MaxValue bounds as runId, and additionalProperties false means a caller cannot
            // pass run or case IDs alongside it.
            return new McpToolDefinition[] {
                new McpToolDefinition {
                    // Unlike the archive import and the action tools, this entry sets no
                    // write-access flag. Its AgentHelp makes the point that the response is
                    // advisory: an unblocked result is neither a lock nor an execution grant. For
                    // that reason, callers are told to read it again after predecessor results
                    // change, rather than cache it.
                    Name = "garravio_test_prerequisites_read",
                    Title = "Read test execution prerequisites",
                    Description = "Evaluates current prerequisites for one visible planned test-case variant. Returns isBlocked, needsRecheck and visible blockers. Does not execute or confirm a test.",
                    Domain = "project.test-execution.prerequisites",
                    CapabilityId = "project.test-execution.prerequisites.read",
                    RequiresProject = true,
                    InputSchema = new JObject {
                        ["type"] = "object",
                        ["additionalProperties"] = false,
                        ["required"] = new JArray("plannedVariantId"),
                        ["properties"] = new JObject {
                            ["plannedVariantId"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue }
                        }
                    },
                    RelatedFunctions = new [] { "garravio_project_query", "garravio_project_action_context" },
                    AgentHelp = new McpAgentHelp {
                        Description = "The assessment uses the same runtime rules as Web and Windows. An unblocked assessment does not grant permission to execute the test or bypass its other locks.",
                        BestPractices = new [] { "Re-read after predecessor results change. Do not treat this response as a lock or execution authorization.", "hasHiddenPrerequisites means at least one blocker cannot be disclosed or no longer exists in the run." }
                    }
                }
            };
        }

        /// <summary>
        /// Returns four definitions, in this order: stage, context, prepare and commit. Prepare and
        /// commit both take their CapabilityIds from ProjectActionCapabilityIds, so every
        /// capability that can be prepared is also listed for commit. Context uses
        /// ProjectActionDetailCapabilityIds, the same array that ActionContextSchema turns into its
        /// capabilityId enum.
        /// </summary>
        private static McpToolDefinition[] CreateProjectActionTools() {
            // The context entry combines RequiresWriteAccess true with ReadOnly true. It changes
            // nothing, but it is still declared for callers with write access, consistent with its
            // role as the read done before prepare. Prepare and commit both set ReadOnly false,
            // even though prepare itself only validates and returns a token.
            return new McpToolDefinition[] {
                new McpToolDefinition {
                    // Staging lists CapabilityIds rather than a single CapabilityId because one
                    // staged file can feed any of the six upload or import capabilities. The
                    // returned attachmentReferenceId is what later goes into prepare in place of
                    // the file bytes, which is why the help keeps contentBase64 out of action
                    // arguments. The definition's own RelatedFunctions name prepare and context,
                    // while AgentHelp's list names prepare and commit, the two steps that follow
                    // staging.
                    Name = "garravio_project_attachment_stage",
                    Title = "Stage a project attachment for a GARRAVIO action",
                    Description = "Validates and stores one small test-case, test-result, requirement, requirements Word-import, planning, or execution attachment temporarily and encrypted. Returns an opaque reference for its action; no project object is changed.",
                    Domain = "project.action.attachment-stage",
                    CapabilityIds = new [] { "project.test-case.attachment.upload", "project.test-result.attachment.upload", "project.requirement.attachment.upload", "project.requirement.word-import", "project.planning.attachment.upload", "project.attachment.upload" },
                    RequiresProject = true, RequiresWriteAccess = true, ReadOnly = false,
                    InputSchema = AttachmentStageSchema(),
                    Keywords = new [] { "attachment", "file", "upload", "stage", "test case", "test result", "requirement" },
                    RelatedFunctions = new [] { "garravio_project_action_prepare", "garravio_project_action_context" },
                    AgentHelp = new McpAgentHelp {
                        Description = "Use only for files up to 512 KiB. The protected ticket expires after one hour and is bound to the current key, user, project, and MCP surface.",
                        RecommendedNextSteps = new [] { "Prepare the matching test-case, test-result, requirement, planning, or execution upload capability with the returned attachmentReferenceId, then show its preview before commit." },
                        RelatedFunctions = new [] { "garravio_project_action_prepare", "garravio_project_action_commit" },
                        BestPractices = new [] { "Never put contentBase64 into action arguments, logs, prompts, or audit metadata. Use the Web UI for larger files." }
                    }
                },
                new McpToolDefinition {
                    Name = "garravio_project_action_context",
                    Title = "Read a GARRAVIO project action context",
                    Description = "Returns the current variants, Quick rows, fields, attachments, staged Word structure, defect links, requirement, review, test-planning, planned-content, test-run creation or lifecycle, test-environment, environment-policy, allowed-environment, release-context, change-set, path-mapping, object-permission, safe project presentation settings, project-to-project test-library import sources and selections, or administrator-only local user and user-group state needed to prepare a supported detail action without guessing or losing existing content.",
                    Domain = "project.action.context",
                    CapabilityIds = ProjectActionDetailCapabilityIds,
                    RequiresProject = true, RequiresWriteAccess = true, ReadOnly = true,
                    InputSchema = ActionContextSchema(),
                    Keywords = new [] { "context", "variants", "quick rows", "promoted fields", "attributes", "attachments", "defect", "bug", "issue", "requirements", "review", "approval", "test planning", "planned content", "planned unit", "planned case", "test folder", "test plan", "test run", "test result", "finding", "duration", "finish", "reopen", "clone", "test environment", "environment policy", "allowed environments", "release context", "change set", "path mapping", "permission", "project settings", "dashboard", "source project", "test library import", "user", "user group", "members", "administration", "test unit", "test case" },
                    RelatedFunctions = new [] { "garravio_project_action_prepare", "garravio_project_query" },
                    AgentHelp = new McpAgentHelp {
                        Description = "Read this context before preparing detail changes so IDs and existing content come from the current permission-checked project state.",
                        RecommendedNextSteps = new [] { "Preserve IDs for rows or variants that should be updated, omit removed objects, and use null IDs for new objects." },
                        RelatedFunctions = new [] { "garravio_project_action_prepare" },
                        BestPractices = new [] { "Never invent variant value, Quick field, attribute, style-field, defect-link, source-project, or import-selection IDs." }
                    }
                },
                new McpToolDefinition {
                    Name = "garravio_project_action_prepare",
                    Title = "Prepare a GARRAVIO project action",
                    Description = "Validates a safe allowlisted project action, including permission-checked project-to-project test-library imports, and returns a short-lived preview token. This tool does not modify project data.",
                    Domain = "project.action.prepare",
                    CapabilityIds = ProjectActionCapabilityIds,
                    RequiresProject = true,
                    RequiresWriteAccess = true,
                    ReadOnly = false,
                    InputSchema = PrepareSchema(),
                    Keywords = new[] { "prepare", "preview", "create", "update", "copy", "import", "source project", "test library", "move", "reorder", "delete", "link", "unlink", "requirement", "review", "approve", "rework", "test planning", "planned content", "planned unit", "planned case", "test folder", "test plan", "release context", "change set", "path mapping", "requirement folder", "requirement document", "variants", "quick rows", "attributes", "write", "test unit", "test case" },
                    RelatedFunctions = new[] { "garravio_project_action_commit", "garravio_capabilities_list" },
                    AgentHelp = new McpAgentHelp {
                        Description = "Prepare is mandatory and binds the normalized action to the current user, key, project, and target version.",
                        RecommendedNextSteps = new[] { "Show the returned preview to the user before calling garravio_project_action_commit." },
                        RelatedFunctions = new[] { "garravio_project_action_commit", "garravio_capabilities_list" },
                        BestPractices = new[] { "Use a stable unique idempotencyKey for one intended action and never invent confirmation on the user's behalf." }
                    }
                },
                new McpToolDefinition {
                    Name = "garravio_project_action_commit",
                    Title = "Commit a prepared GARRAVIO project action",
                    Description = "Commits one previously prepared project action after rechecking current gates, permissions, identity, and target version.",
                    Domain = "project.action.commit",
                    CapabilityIds = ProjectActionCapabilityIds,
                    RequiresProject = true,
                    RequiresWriteAccess = true,
                    ReadOnly = false,
                    InputSchema = CommitSchema(),
                    Keywords = new[] { "commit", "confirm", "execute", "create", "write" },
                    RelatedFunctions = new[] { "garravio_project_action_prepare", "garravio_capabilities_list" },
                    AgentHelp = new McpAgentHelp {
                        Description = "The opaque preview token can only commit the exact action that was prepared.",
                        RecommendedNextSteps = new[] { "Use the returned itemId for a follow-up read or navigation." },
                        RelatedFunctions = new[] { "garravio_project_action_prepare", "garravio_project_query" },
                        BestPractices = new[] { "If the preview expired or the target changed, prepare and present a new preview." }
                    }
                }
            };
        }

        /// <summary>
        /// Builds the context tool's input schema. Only capabilityId is required, and its enum is
        /// built from ProjectActionDetailCapabilityIds, so any capability accepted here is one the
        /// tool also declares. The other keys narrow the target. itemKind with itemId or testCaseId
        /// names tree objects. groupId or userId name administration targets. entityId names
        /// UUID-keyed entities. query with offset pages a library source. attachmentReferenceId
        /// carries a reference returned by the staging tool.
        /// </summary>
        private static JObject ActionContextSchema() {
            // itemId allows 0, while testCaseId, groupId and userId start at 1. testCaseId and
            // itemId declare no upper bound, unlike groupId and userId. offset runs from 0 to
            // 100000, and query is limited to 200 characters. The destination project comes from
            // the shared ProjectUniqueIdSchema and ProjectPathSchema helpers, apart from
            // sourceProjectId. Because additionalProperties is false, a misspelled key such as
            // itemID fails validation.
            return new JObject {
                ["type"] = "object",
                ["properties"] = new JObject {
                    ["capabilityId"] = new JObject { ["type"] = "string", ["enum"] = new JArray(ProjectActionDetailCapabilityIds) },
                    ["testCaseId"] = new JObject { ["type"] = "integer", ["minimum"] = 1 },
                    ["itemKind"] = new JObject { ["type"] = "string", ["enum"] = new JArray("project", "unit", "case", "test-case", "case-variant", "planned-case-variant", "root", "folder", "document", "chapter", "container", "plan", "requirement-folder", "requirement-document", "requirement-chapter", "test-container", "test-plan", "test-plan-template", "planned-test-unit", "planned-test-case", "test-run", "test-result", "test-result-target", "quick-test-result-target", "test-result-attachment-target", "predefined-test-environment", "test-environment") },
                    ["itemId"] = new JObject { ["type"] = "integer", ["minimum"] = 0 },
                    ["attachmentReferenceId"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 500, ["description"] = "Opaque staged-file reference required for a requirements Word-import context." },
                    ["groupId"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue, ["description"] = "Optional local project user-group ID. Omit it to list permission-checked targets or for create." },
                    ["userId"] = new JObject { ["type"] = "integer", ["minimum"] = 1, ["maximum"] = int.MaxValue, ["description"] = "Optional local project-user ID. Omit it to list permission-checked targets or for create." },
                    ["entityId"] = new JObject { ["type"] = "string", ["format"] = "uuid", ["description"] = "Release-context, change-set, path-mapping, or knowledge-guideline UUID for an update context. Omit for create." },
                    ["query"] = new JObject { ["type"] = "string", ["maxLength"] = 200, ["description"] = "Optional source search for paged library-add context." },
                    ["offset"] = new JObject { ["type"] = "integer", ["minimum"] = 0, ["maximum"] = 100000 },
                    ["sourceProjectId"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 200, ["description"] = "Optional permission-checked source project ID for project-to-project test-library import context. This is distinct from the destination projectUniqueId." },
                    ["projectUniqueId"] = ProjectUniqueIdSchema(),
                    ["projectPath"] = ProjectPathSchema()
                },
                ["required"] = new JArray("capabilityId"),
                ["additionalProperties"] = false
            };
        }

        /// <summary>
        /// Builds the staging schema. fileName, mimeType and contentBase64 are always required, and
        /// the oneOf list decides which keys identify the target. contentBase64 has a minimum
        /// length of 4 because base64 encodes in four-character groups, so four characters is the
        /// shortest non-empty encoding. Its maximum is ArchiveApiMaximumBase64Length, the same
        /// encoded-length cap used for archive import.
        /// </summary>
        private static JObject AttachmentStageSchema() {
            // oneOf passes only when exactly one branch matches. For example, {testCaseId: 7} plus
            // the file keys matches the first branch only. {targetKind: "test-run", targetId: 3}
            // matches the second branch only. {targetKind: "requirement-word-import", targetId: 0,
            // itemKind: "root"} fails the second branch, whose enum leaves out
            // requirement-word-import, and matches the third. Leaving that value out of the second
            // enum is what keeps a Word import from matching two branches. Sending testCaseId
            // together with targetKind "test-run" and a targetId matches both of the first two
            // branches, so it is rejected.
            return new JObject {
                ["type"] = "object",
                ["properties"] = new JObject {
                    ["testCaseId"] = new JObject { ["type"] = "integer", ["minimum"] = 1 },
                    ["targetKind"] = new JObject { ["type"] = "string", ["enum"] = new JArray("project", "test-result", "requirement-folder", "requirement-document", "requirement-chapter", "requirement-word-import", "test-container", "test-plan", "test-run", "planned-test-case") },
                    ["targetId"] = new JObject { ["type"] = "integer", ["minimum"] = 0 },
                    ["itemKind"] = new JObject { ["type"] = "string", ["enum"] = new JArray("root", "folder", "document", "chapter") },
                    ["fileName"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 500 },
                    ["mimeType"] = new JObject { ["type"] = "string", ["minLength"] = 1, ["maxLength"] = 200 },
                    ["contentBase64"] = new JObject {
                        ["type"] = "string", ["minLength"] = 4,
                        ["maxLength"] = ArchiveApiMaximumBase64Length,
                        ["description"] = "Strict base64 without whitespace; decoded content must not exceed 512 KiB."
                    },
                    ["projectUniqueId"] = ProjectUniqueIdSchema(),
                    ["projectPath"] = ProjectPathSchema()
                },
                ["required"] = new JArray("fileName", "mimeType", "contentBase64"),
                ["oneOf"] = new JArray(
                    new JObject {
                        ["type"] = "object",
                        ["required"] = new JArray("testCaseId")
                    },
                    new JObject {
                        ["type"] = "object",
                        ["properties"] = new JObject { ["targetKind"] = new JObject { ["type"] = "string", ["enum"] = new JArray("project", "test-result", "requirement-folder", "requirement-document", "requirement-chapter", "test-container", "test-plan", "test-run", "planned-test-case") } },
                        ["required"] = new JArray("targetKind", "targetId")
                    },
                    new JObject {
                        ["type"] = "object",
                        ["properties"] = new JObject { ["targetKind"] = new JObject { ["const"] = "requirement-word-import" } },
                        ["required"] = new JArray("targetKind", "targetId", "itemKind")
                    }
                ),
                ["additionalProperties"] = false
            };
        }
    }
}
