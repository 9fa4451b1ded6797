/*
 * Immutable positional record carrying an identifier, title, source system, external id, UTC
 * change time and changed-path count.
 */
using System;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace SybeNix.WebMvcApplication.Code.AI.TestSelection
{
    /// <summary>
    /// Instances compare by value: equal fields mean equal records.
    /// </summary>
    public sealed record ProjectAiTestSelectionChangeManifestOption(
        Guid Id,
        string Title,
        string SourceSystem,
        string ExternalId,
        DateTime ChangedUtc,
        int ChangedPathCount);
}
