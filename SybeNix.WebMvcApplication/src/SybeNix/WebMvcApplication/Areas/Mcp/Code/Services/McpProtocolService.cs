/*
 * Answers resource and prompt requests: it lists resources and URI templates, reads a resource by
 * its URI, and lists or renders prompts built from question packs. What is offered depends on the
 * access context: IsProject adds the project-only resources, the templates and all prompts, and
 * IsAdmin adds the entity-coverage resource to the list. Most reads become McpToolService calls,
 * whose JSON reply is returned as indented text. Requirement exports instead come from a ticket
 * store as a base64 blob, after the ticket is checked against the caller and against the target's
 * current fingerprint. Prompt listing and prompt lookup draw on the same VisiblePacks source, so a
 * prompt can only be fetched if it would also be listed.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services
{
    public sealed class McpProtocolService
    {
        private const string JsonMimeType = "application/json";

        private readonly McpToolService toolService;
        private readonly SybeNix.WebMvcApplication.Code.AI.QuestionPacks.AiQuestionPackRunner questionPackRunner;
        private readonly SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordExportService
            requirementWordExportService;

        /// <summary>
        /// The ticket store holds prepared export content; the export service re-resolves each
        /// ticket's target at read time so the two can be compared.
        /// </summary>
        private readonly SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordExportTicketStore
            requirementWordExportTickets;

        public McpProtocolService(
            McpToolService toolService,
            SybeNix.WebMvcApplication.Code.AI.QuestionPacks.AiQuestionPackRunner questionPackRunner,
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordExportService
                requirementWordExportService,
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordExportTicketStore
                requirementWordExportTickets)
        {
            this.toolService = toolService;
            this.questionPackRunner = questionPackRunner;
            this.requirementWordExportService = requirementWordExportService;
            this.requirementWordExportTickets = requirementWordExportTickets;
        }

        /// <summary>
        /// The capability catalog is listed in every scope. Entity coverage is added only for
        /// administrators, and the question-pack catalog only in project scope. Every listed
        /// resource carries the JSON MIME type.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject ResourcesList(McpAccessContext context)
        {
            Newtonsoft.Json.Linq.JArray resources = new Newtonsoft.Json.Linq.JArray
            {
                Resource(
                    "garravio://capabilities/catalog",
                    "garravio-ai-capabilities",
                    "GARRAVIO AI capability catalog",
                    "Permission-filtered capability contract and callable MCP entry points.")
            };

            if (context.IsAdmin)
            {
                resources.Add(Resource(
                    "garravio://capabilities/entity-coverage",
                    "garravio-ai-entity-coverage",
                    "GARRAVIO AI entity-operation coverage",
                    "Administrator-only machine-readable CRUD+ rollout matrix."));
            }

            if (context.IsProject)
            {
                resources.Add(Resource(
                    "garravio://question-packs/catalog",
                    "garravio-question-packs",
                    "GARRAVIO project briefing catalog",
                    "Role-filtered, read-only project briefing packages."));
            }

            return new Newtonsoft.Json.Linq.JObject { ["resources"] = resources };
        }

        /// <summary>
        /// One capability template is offered in every scope, and project scope adds five more. Two
        /// of those five carry non-JSON MIME types, PDF and octet-stream, which are passed to
        /// Template explicitly.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject ResourceTemplatesList(McpAccessContext context)
        {
            Newtonsoft.Json.Linq.JArray templates = new Newtonsoft.Json.Linq.JArray
            {
                Template(
                    "garravio://capabilities/{capabilityId}",
                    "garravio-ai-capability",
                    "GARRAVIO AI capability",
                    "One visible capability with callable entry points and input schemas.",
                    JsonMimeType)
            };

            if (context.IsProject)
            {
                templates.Add(Template(
                    "garravio://question-packs/{packId}",
                    "garravio-question-pack",
                    "GARRAVIO project briefing",
                    "One role-visible read-only briefing package.",
                    JsonMimeType));
                templates.Add(Template(
                    "garravio://jobs/ai-investigation/{jobId}",
                    "garravio-ai-investigation-job",
                    "GARRAVIO AI investigation job",
                    "Owner-scoped status of one durable AI investigation.",
                    JsonMimeType));
                templates.Add(Template(
                    "garravio://jobs/ai-investigation/{jobId}/result",
                    "garravio-ai-investigation-result",
                    "GARRAVIO AI investigation result",
                    "Owner-scoped result of one completed AI investigation.",
                    JsonMimeType));
                templates.Add(Template(
                    "garravio://exports/release-overview/{reportId}/{language}",
                    "garravio-release-overview-pdf",
                    "Release overview PDF",
                    "Project-user-key-bound PDF of a captured report. Language: de or en. Expires with the report.",
                    "application/pdf"));
                templates.Add(Template(
                    "garravio://exports/requirements-word/{ticket}",
                    "garravio-requirements-word-export",
                    "GARRAVIO requirements document export",
                    "Short-lived, project-key-bound, single-use requirements export.",
                    "application/octet-stream"));
            }

            return new Newtonsoft.Json.Linq.JObject { ["resourceTemplates"] = templates };
        }

        public Newtonsoft.Json.Linq.JObject ResourceRead(McpAccessContext context, string resourceUri)
        {
            // Only absolute URIs with the garravio scheme are accepted; the host picks the area and the
            // path segments pick the item.
            if (!Uri.TryCreate(resourceUri, UriKind.Absolute, out Uri parsedUri) || parsedUri.Scheme != "garravio")
            {
                throw new McpInvalidParamsException("Resource URI is invalid.");
            }

            // The path is split on '/', empty parts are dropped and each part is percent-decoded.
            // For example, host jobs with path /ai-investigation/abc%20d/result gives the segments
            // ai-investigation, abc d and result.
            string[] segments = parsedUri.AbsolutePath.Split(
                    '/',
                    StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString)
                .ToArray();

            // Exports are handled before the switch because their readers build the whole reply
            // themselves. Any export path other than release-overview goes to the requirements
            // reader, which rejects paths that do not match it. Outside project scope, the exports
            // host falls through to the switch and is rejected as unknown.
            if (parsedUri.Host == "exports" && context.IsProject)
            {
                if (segments.FirstOrDefault() == "release-overview")
                {
                    return toolService.ReadReleaseOverviewResource(context, resourceUri, segments);
                }

                return ReadRequirementWordExportResource(context, resourceUri, segments);
            }

            // Capabilities can be read in any scope, while question packs and jobs need project
            // scope. Any other host, or either of those two outside a project, throws.
            Newtonsoft.Json.Linq.JObject payload = (parsedUri.Host, context.IsProject) switch
            {
                ("capabilities", _) => ReadCapabilityResource(context, segments),
                ("question-packs", true) => ReadQuestionPackResource(context, segments),
                ("jobs", true) => ReadInvestigationResource(context, segments),
                _ => throw new McpInvalidParamsException("Resource is unknown or unavailable in the current scope."),
            };

            // The tool reply becomes a single JSON text content, and the requested URI is echoed
            // back unchanged.
            return new Newtonsoft.Json.Linq.JObject
            {
                ["contents"] = new Newtonsoft.Json.Linq.JArray
                {
                    new Newtonsoft.Json.Linq.JObject
                    {
                        ["uri"] = resourceUri,
                        ["mimeType"] = JsonMimeType,
                        ["text"] = payload.ToString(Newtonsoft.Json.Formatting.Indented),
                    },
                },
            };
        }

        /// <summary>
        /// Expects exactly two segments: requirements-word and a ticket id. Every ticket operation
        /// uses one binding built from the project unique id, the user id, the key id and the MCP
        /// surface.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject ReadRequirementWordExportResource(
            McpAccessContext context,
            string resourceUri,
            string[] segments)
        {
            if (segments == null ||
                segments.Length != 2 ||
                !string.Equals(segments[0], "requirements-word", StringComparison.Ordinal))
            {
                throw new McpInvalidParamsException("Requirements export resource URI is invalid.");
            }

            McpProjectAccessContext access = context.ProjectAccess;
            SybeNix.WebMvcApplication.Code.AI.Actions.AiActionActorBinding binding =
                new SybeNix.WebMvcApplication.Code.AI.Actions.AiActionActorBinding(
                    access.Project.UniqueIDAsString,
                    access.User.ID,
                    access.KeyId,
                    RuntimeWebMain.AI.Capabilities.AiCapabilitySurface.Mcp);

            string ticketId = segments[1];
            // The ticket is first fetched with TryPeek and must belong to the word-export
            // capability. It is consumed only after the fingerprint check below has passed.
            if (!requirementWordExportTickets.TryPeek(ticketId, binding, out SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordExportTicket ticket) ||
                ticket == null ||
                !ticket.CapabilityId.Equals("project.requirement.word-export", StringComparison.Ordinal))
            {
                throw new McpInvalidParamsException("Requirements export resource is unavailable.");
            }

            // The target is resolved again for the current project and user, and its fingerprint
            // must equal the one stored in the ticket. If the target is gone or its fingerprint
            // differs, the ticket is removed and the read fails, so content for a changed target
            // is never returned.
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementWordExportAccess exportAccess =
                requirementWordExportService.Resolve(
                    access.Project,
                    access.User,
                    ticket.TargetKind,
                    ticket.TargetId);

            if (exportAccess.Target == null ||
                !exportAccess.Target.Fingerprint.Equals(ticket.TargetFingerprint, StringComparison.Ordinal))
            {
                requirementWordExportTickets.RemoveOwned(ticketId, binding);
                throw new McpInvalidParamsException("Requirements export resource is unavailable.");
            }

            // TryConsume replaces the peeked ticket, and the returned content comes from the
            // consumed one. If consuming fails, the read fails even though the peek succeeded.
            if (!requirementWordExportTickets.TryConsume(
                    ticketId,
                    binding,
                    out ticket) ||
                ticket == null)
            {
                throw new McpInvalidParamsException("Requirements export resource is unavailable.");
            }

            // Unlike the other resources, the export is returned as a base64 blob with the content
            // type stored on the ticket.
            return new Newtonsoft.Json.Linq.JObject
            {
                ["contents"] = new Newtonsoft.Json.Linq.JArray
                {
                    new Newtonsoft.Json.Linq.JObject
                    {
                        ["uri"] = resourceUri,
                        ["mimeType"] = ticket.ContentType,
                        ["blob"] = Convert.ToBase64String(ticket.Content),
                    },
                },
            };
        }

        /// <summary>
        /// Outside project scope the list is empty. Each visible pack becomes a prompt without
        /// arguments, using the Current value of the pack's title and description.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject PromptsList(McpAccessContext context)
        {
            System.Collections.Generic.IEnumerable<Newtonsoft.Json.Linq.JObject> prompts =
                context.IsProject
                    ? VisiblePacks(context).Select(pack => new Newtonsoft.Json.Linq.JObject
                    {
                        ["name"] = PromptName(pack.Id),
                        ["title"] = pack.Title.Current,
                        ["description"] = pack.Description.Current,
                        ["arguments"] = new Newtonsoft.Json.Linq.JArray(),
                    })
                    : System.Array.Empty<Newtonsoft.Json.Linq.JObject>();

            return new Newtonsoft.Json.Linq.JObject
            {
                ["prompts"] = new Newtonsoft.Json.Linq.JArray(prompts),
            };
        }

        public Newtonsoft.Json.Linq.JObject PromptGet(McpAccessContext context, string promptName)
        {
            if (!context.IsProject)
            {
                throw new McpInvalidParamsException("Prompt is unknown or unavailable in the current scope.");
            }

            // Names are compared without regard to letter case against the generated prompt names,
            // so a request that differs only in case still finds its pack.
            RuntimeWebMain.AI.QuestionPacks.AiQuestionPackDefinition pack =
                VisiblePacks(context).FirstOrDefault(
                    item => PromptName(item.Id).Equals(promptName, StringComparison.OrdinalIgnoreCase));

            if (pack == null)
            {
                throw new McpInvalidParamsException("Prompt is unknown or unavailable in the current scope.");
            }

            // Steps are numbered from 1 in pack order, one per line; a pack with two steps gives
            // lines starting with 1. and 2.
            string steps = string.Join(
                Environment.NewLine,
                pack.Steps.Select((step, index) => $"{index + 1}. {step.Question.Current}"));

            // The text is laid out as the title, the description, the numbered steps and the
            // pack's localized run instruction, separated by blank lines.
            string text = $"{pack.Title.Current}{Environment.NewLine}{Environment.NewLine}{pack.Description.Current}{Environment.NewLine}{Environment.NewLine}{steps}{Environment.NewLine}{Environment.NewLine}{SybeNix.WebMvcApplication.Localization.AiQuestionPackLocalization.McpRunInstruction(pack.Id)}";

            // The prompt is returned as one text message with the user role.
            return new Newtonsoft.Json.Linq.JObject
            {
                ["description"] = pack.Description.Current,
                ["messages"] = new Newtonsoft.Json.Linq.JArray
                {
                    new Newtonsoft.Json.Linq.JObject
                    {
                        ["role"] = "user",
                        ["content"] = new Newtonsoft.Json.Linq.JObject
                        {
                            ["type"] = "text",
                            ["text"] = text,
                        },
                    },
                },
            };
        }

        /// <summary>
        /// A single segment of catalog or entity-coverage selects those fixed resources. Any other
        /// single segment is read as a capability id, so those two words never reach the capability
        /// lookup. No segments, or more than one, throws.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject ReadCapabilityResource(McpAccessContext context, string[] segments)
        {
            return segments.Length == 1 && segments[0] == "catalog"
                ? toolService.Call(context, "garravio_capabilities_list", new Newtonsoft.Json.Linq.JObject())
                : (segments.Length == 1 && segments[0] == "entity-coverage"
                    ? toolService.ReadEntityOperationCoverageResource(context)
                    : (segments.Length == 1
                    ? toolService.Call(context, "garravio_capability_get", new Newtonsoft.Json.Linq.JObject
                    {
                        ["capabilityId"] = segments[0],
                    })
                    : throw new McpInvalidParamsException("Capability resource URI is invalid.")));
        }

        /// <summary>
        /// The full catalog is fetched even for a single pack, because that pack is picked out of
        /// the catalog's data.packs array by packId, ignoring case. A missing array counts as empty
        /// and ends in the not-found error. The single-pack reply reuses the catalog's agentHelp.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject ReadQuestionPackResource(McpAccessContext context, string[] segments)
        {
            Newtonsoft.Json.Linq.JObject catalog =
                toolService.Call(context, "garravio_question_packs_list", new Newtonsoft.Json.Linq.JObject());

            if (segments != null && segments.Length == 1 && segments[0] == "catalog")
            {
                return catalog;
            }

            if (segments.Length != 1)
            {
                throw new McpInvalidParamsException("Question-pack resource URI is invalid.");
            }

            Newtonsoft.Json.Linq.JArray packs =
                (Newtonsoft.Json.Linq.JArray)catalog["data"]?["packs"] ?? new Newtonsoft.Json.Linq.JArray();

            Newtonsoft.Json.Linq.JObject match = packs.OfType<Newtonsoft.Json.Linq.JObject>().FirstOrDefault(
                item => item["packId"]?.Value<string>()?.Equals(
                            segments[0],
                            StringComparison.OrdinalIgnoreCase) ==
                        true);

            if (match == null)
            {
                throw new McpInvalidParamsException("Question pack is unknown or unavailable in the current scope.");
            }

            return new Newtonsoft.Json.Linq.JObject
            {
                ["data"] = match,
                ["agentHelp"] = catalog["agentHelp"],
            };
        }

        private Newtonsoft.Json.Linq.JObject ReadInvestigationResource(McpAccessContext context, string[] segments)
        {
            // Two segments, ai-investigation and a job id, read the job status. A third segment
            // equal to result reads the job result. Anything else throws.
            if ((segments.Length != 2 && segments.Length != 3) ||
                segments[0] != "ai-investigation")
            {
                throw new McpInvalidParamsException("Investigation resource URI is invalid.");
            }

            Newtonsoft.Json.Linq.JObject arguments = new Newtonsoft.Json.Linq.JObject
            {
                ["jobId"] = segments[1],
            };

            if (segments.Length == 2)
            {
                return toolService.Call(context, "garravio_ai_investigation_status_get", arguments);
            }

            if (segments[2] == "result")
            {
                return toolService.Call(context, "garravio_ai_investigation_result_get", arguments);
            }

            throw new McpInvalidParamsException("Investigation resource URI is invalid.");
        }

        /// <summary>
        /// Packs visible to the project user, as returned by the runner. Both callers reach this
        /// only after their project-scope check.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<RuntimeWebMain.AI.QuestionPacks.AiQuestionPackDefinition>
            VisiblePacks(McpAccessContext context)
        {
            return questionPackRunner.List(context.ProjectAccess.User);
        }

        private static Newtonsoft.Json.Linq.JObject Resource(
            string uri,
            string name,
            string title,
            string description)
        {
            return new Newtonsoft.Json.Linq.JObject
            {
                ["uri"] = uri,
                ["name"] = name,
                ["title"] = title,
                ["description"] = description,
                ["mimeType"] = JsonMimeType,
            };
        }

        /// <summary>
        /// Differs from Resource by using the uriTemplate key and by letting the caller override
        /// the MIME type.
        /// </summary>
        private static Newtonsoft.Json.Linq.JObject Template(
            string uriTemplate,
            string name,
            string title,
            string description,
            string mimeType = JsonMimeType)
        {
            return new Newtonsoft.Json.Linq.JObject
            {
                ["uriTemplate"] = uriTemplate,
                ["name"] = name,
                ["title"] = title,
                ["description"] = description,
                ["mimeType"] = mimeType,
            };
        }

        /// <summary>
        /// Hyphens become underscores, so pack "release-risk" is exposed as
        /// "garravio_briefing_release_risk".
        /// </summary>
        private static string PromptName(string packId)
        {
            return "garravio_briefing_" + packId.Replace('-', '_');
        }
    }
}
