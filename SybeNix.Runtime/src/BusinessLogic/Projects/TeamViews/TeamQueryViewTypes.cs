/*
 * Immutable records model a team query view as a current revision plus its history, and a change
 * request naming an operation and an expected revision; failures use an exception that carries a
 * code.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.TeamViews;

public sealed record TeamQueryView(Guid Id, TeamQueryViewRevision Current, IReadOnlyList<TeamQueryViewRevision> History);

public sealed record TeamQueryViewRevision(
	long Revision, string Name, string PlanJson, Guid OwnerId, string OwnerName, Guid ActorId, string ActorName, DateTime ChangedUtc, string Operation, long? RestoredFrom = null);

public sealed record TeamQueryViewChange(
	string Operation, Guid Id, long ExpectedRevision, string? Name = null, string? PlanJson = null, Guid? OwnerId = null, long? RestoreRevision = null);

/// <summary>
/// The code also becomes the exception message, because it is passed to the base constructor.
/// </summary>
public sealed class TeamQueryViewException(string code, Exception? innerException = null)
	: InvalidOperationException(code, innerException)
{

	public string Code { get; } = code;

}
