/*
 * Immutable records pairing a title with a status, and a code with a count.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.StatusSharing;

public sealed record StatusShareItem(string Title, string Status);

public sealed record StatusShareReason(string Code, int Count);
