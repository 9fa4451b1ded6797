using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.StatusSharing;

/// <summary>
/// Positional members are set through the constructor; the counts and flags below are init-only and
/// default to 0 or false unless set with an object initializer. Being a record, two projections
/// compare equal by value, but Issues, Findings and Reasons compare by list reference, not by their
/// items.
/// </summary>
public sealed record StatusShareProjection(
    string                          Title,
    int                             Total,
    int                             Completed,
    int                             Failed,
    string                          TrafficLight,
    IReadOnlyList<StatusShareItem>  Issues,
    IReadOnlyList<StatusShareItem>  Findings)
{
    /// <summary>Gesamtstatus: Einheiten mit abgeschlossen bzw. bestanden.</summary>
    public int Passed { get; init; }

    /// <summary>Gesamtstatus: Einheiten mit laufend bzw. eingeschraenkt.</summary>
    public int Partial { get; init; }

    /// <summary>Gesamtstatus: Einheiten mit blockiert bzw. nicht bestanden.</summary>
    public int Blocked { get; init; }

    /// <summary>Ziel erreicht?</summary>
    public bool TargetCompleted { get; init; }

    /// <summary>
    /// Gruende zum Gesamtstatus; standardmaessig leer.
    /// </summary>
    public IReadOnlyList<StatusShareReason> Reasons { get; init; }
        = Array.Empty<StatusShareReason>();

    /// <summary>
    /// `true`, wenn die Blockgruppe "Aktuelle Problemstatus" angezeigt werden soll.
    /// </summary>
    public bool IncludeIssues { get; init; }

    /// <summary>
    /// `true`, wenn die Blockgruppe "Aktuelle Feststellungen" angezeigt werden soll.
    /// </summary>
    public bool IncludeFindings { get; init; }
}
