/*
 * Immutable records with value equality that carry the data of converting a finding: a context
 * with paged destinations, a preview with a fingerprint and draft request, a receipt, and an
 * origin.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;

public sealed record ExploratoryFindingConversionContext(
    ExploratoryFindingConversionSource Source,
    string Status,
    ExploratoryFindingConversionTarget ExistingTarget,
    ExploratoryFindingConversionDestination[] Destinations,
    int Skip,
    int Take,
    bool HasMore)
{
    /// <summary>
    /// Init-only and outside the primary constructor, so it is set only through an object
    /// initializer or a with expression.
    /// </summary>
    public ExploratoryFindingConversionDestination SelectedDestination { get; init; }
}

public sealed record ExploratoryFindingConversionPreview(
    string Fingerprint,
    ExploratoryFindingConversionSource Source,
    ExploratoryFindingConversionDestination Destination,
    ExploratoryFindingConversionRequest Draft);

public sealed record ExploratoryFindingConversionReceipt(
    string Status,
    Guid SessionId,
    Guid EntryId,
    ExploratoryFindingConversionTarget Target,
    DateTime? CreatedUtc);

/// <summary>
/// Session and entry ids are nullable, so they can be absent.
/// </summary>
public sealed record ExploratoryFindingConversionOrigin(
    bool HasOrigin,
    bool SourceAvailable,
    Guid? SessionId,
    Guid? EntryId,
    string SessionTitle);
