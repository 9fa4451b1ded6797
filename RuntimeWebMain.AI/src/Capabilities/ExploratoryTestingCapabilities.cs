/*
 * Defines the capability identifiers for exploratory testing sessions, one read and five write
 * operations, and gathers the write identifiers into one array for callers that treat them as a
 * group.
 */
namespace RuntimeWebMain.AI.Capabilities;

public static class ExploratoryTestingCapabilities
{
    /// <summary>
    /// Read is the only identifier left out of Writes.
    /// </summary>
    public const string Read = "project.exploratory-testing.read";
    public const string Create = "project.exploratory-testing.create";
    public const string EditPlanned = "project.exploratory-testing.edit-planned";
    public const string Transition = "project.exploratory-testing.transition";
    public const string AddEntry = "project.exploratory-testing.add-entry";
    public const string ConvertFinding = "project.exploratory-testing.convert-finding";

    /// <summary>All exploratory-session write capability names.</summary>
    public static readonly string[] Writes =
    [
        Create,
        EditPlanned,
        Transition,
        AddEntry,
        ConvertFinding
    ];
}
