/*
 * Pairs each tool definition with an availability state, a reason and the capability ids it needs.
 * The report derives counts from these items, and the view model wraps the report with the key
 * list, the selected key and the global and project flags for MCP and writes. Every count is
 * recomputed by enumerating Items on each access, so nothing is cached and nothing goes stale if
 * Items is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Models {
    public sealed class McpCapabilityExplorerItem {
        public required McpToolDefinition Tool { get; init; }

        public required McpCapabilityAvailabilityState State { get; init; }

        public required McpCapabilityAvailabilityReason Reason { get; init; }

        public IReadOnlyList<string> RequiredCapabilityIds { get; init; } = Array.Empty<string>();
    }

    public sealed class McpCapabilityExplorerReport {
        public IReadOnlyList<McpCapabilityExplorerItem> Items { get; init; } = Array.Empty<McpCapabilityExplorerItem>();

        public int TotalCount => Items.Count;

        public int AvailableCount => Items.Count(item => item.State == McpCapabilityAvailabilityState.Available);

        public int ConditionalCount => Items.Count(item => item.State == McpCapabilityAvailabilityState.Conditional);

        public int BlockedCount => Items.Count(item => item.State == McpCapabilityAvailabilityState.Blocked);

        /// <summary>
        /// ReadOnlyCount and WriteCount split the items exactly: a tool counts as a write if it
        /// requires write access or is not read-only. For example, a tool with ReadOnly true and
        /// RequiresWriteAccess true counts as a write, so the two counts always add up to
        /// TotalCount.
        /// </summary>
        public int ReadOnlyCount => Items.Count(item => !item.Tool.RequiresWriteAccess && item.Tool.ReadOnly);

        public int WriteCount => Items.Count(item => item.Tool.RequiresWriteAccess || !item.Tool.ReadOnly);

        /// <summary>
        /// Domains are compared ignoring case, so "Tests" and "tests" count once. An empty domain
        /// counts as one more domain.
        /// </summary>
        public int DomainCount => Items.Select(item => item.Tool.Domain)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Count();
    }

    public sealed class McpCapabilityExplorerViewModel {
        public string PageTitle { get; init; } = string.Empty;
        public string ProjectName { get; init; }
        public bool IsProject { get; init; }
        public string BackUrl { get; init; } = string.Empty;
        public string KeyManagementUrl { get; init; } = string.Empty;

        public bool GlobalMcpEnabled { get; init; }
        public bool ProjectMcpEnabled { get; init; }
        public bool GlobalWritesEnabled { get; init; }
        public bool ProjectWritesEnabled { get; init; }
        public IReadOnlyList<McpApiKeyPublicInfo> Keys { get; init; } = Array.Empty<McpApiKeyPublicInfo>();
        public McpApiKeyPublicInfo SelectedKey { get; init; }
        public bool CatalogOnly { get; init; }
        /// <summary>
        /// Yields "catalog" when CatalogOnly is set or no key is selected, and otherwise the
        /// selected key's Id.
        /// </summary>
        public string SelectedKeyId => CatalogOnly ? "catalog" : SelectedKey?.Id ?? "catalog";
        public required McpCapabilityExplorerReport Report { get; init; }
    }
}
