/*
 * Immutable records for a handover candidate and for one logged reassignment of a run.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

public sealed record RunHandoverRecipient(int Id, string Name);
public sealed record RunHandoverEntry(int SenderId, string SenderName, int RecipientId, string RecipientName, DateTime HandedOverUtc);
