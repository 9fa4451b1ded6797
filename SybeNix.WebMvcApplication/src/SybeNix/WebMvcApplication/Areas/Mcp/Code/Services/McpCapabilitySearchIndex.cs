/*
 * Scores how well a capability and its tools match a free-text query, using only the normalized
 * text of the definition and tools. An exact match of the whole query against the capability id
 * adds 250, and against any tool name adds 200. After that, each space-separated term adds 30 if
 * found in the id, 20 if found in any tool name, and 10 if found in the combined text of the
 * definition and its tools. A blank normalized query scores 0.
 */
namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

using RuntimeWebMain.AI.Capabilities;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;

/// <summary>
/// Provides deterministic local scoring for capabilities without calling providers or sharing data between projects.
/// </summary>
public static class McpCapabilitySearchIndex
{
    public static int Score(
        AiCapabilityDefinition definition,
        IReadOnlyCollection<McpToolDefinition> tools,
        string query)
    {
        ArgumentNullException.ThrowIfNull(definition);
        ArgumentNullException.ThrowIfNull(tools);

        var normalizedQuery = McpToolCatalog.NormalizeSearchText(query);
        // When normalization leaves nothing, the method returns before any text is built, so every
        // capability scores 0.
        if (string.IsNullOrWhiteSpace(normalizedQuery))
        {
            return 0;
        }

        var normalizedId = McpToolCatalog.NormalizeSearchText(definition.Id);
        var functionNames = tools.Select(tool => McpToolCatalog.NormalizeSearchText(tool.Name)).ToArray();
        // The combined text holds the definition fields plus each tool's name, title, description,
        // domain, keywords and related functions, all normalized together.
        var structuredText = McpToolCatalog.NormalizeSearchText(string.Join(
            ' ',
            definition.Id,
            definition.Domain,
            definition.Operation,
            definition.EntityType,
            definition.AccessMode,
            definition.RiskClass,
            string.Join(' ', tools.Select(tool => string.Join(
                ' ',
                tool.Name,
                tool.Title,
                tool.Description,
                tool.Domain,
                string.Join(' ', tool.Keywords),
                string.Join(' ', tool.RelatedFunctions)))))
        );

        var score = normalizedId.Equals(normalizedQuery, StringComparison.OrdinalIgnoreCase) ? 250 : 0;
        if (functionNames.Contains(normalizedQuery, StringComparer.OrdinalIgnoreCase))
        {
            score += 200;
        }

        // Terms are scored independently, and a repeated term counts again. For example, a
        // one-term query that equals a tool name but is absent from the id scores 200 + 20, plus
        // 10 if found in the combined text.
        var terms = normalizedQuery.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        foreach (var term in terms)
        {
            if (normalizedId.Contains(term, StringComparison.OrdinalIgnoreCase))
            {
                score += 30;
            }

            if (functionNames.Any(name => name.Contains(term, StringComparison.OrdinalIgnoreCase)))
            {
                score += 20;
            }

            if (structuredText.Contains(term, StringComparison.OrdinalIgnoreCase))
            {
                score += 10;
            }
        }

        return score;
    }
}
