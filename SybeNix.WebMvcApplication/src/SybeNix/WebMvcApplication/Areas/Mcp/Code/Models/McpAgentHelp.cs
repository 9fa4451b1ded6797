/*
 * Carries guidance text for a tool, made of a description plus lists of next steps, related
 * functions and best practices, each defaulting to empty instead of null.
 */
using System;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Models {
    public sealed class McpAgentHelp {
        public string Description { get; set; } = string.Empty;

        public string[] RecommendedNextSteps { get; set; }
            = Array.Empty<string>();

        public string[] RelatedFunctions { get; set; }
            = Array.Empty<string>();

        public string[] BestPractices { get; set; }
            = Array.Empty<string>();
    }
}
