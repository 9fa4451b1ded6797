using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Comments;

public sealed record ObjectCommentTarget(string Kind, int Id);

/// <summary>
/// A null ParentId marks a top-level comment; Withdrawn and Deleted are separate flags.
/// </summary>
public sealed record ObjectCommentEntry(Guid Id, int AuthorId, string AuthorName, DateTime CreatedUtc, string? Markdown, Guid? ParentId, bool Withdrawn, bool Deleted);

public sealed record ObjectCommentActivity(string Kind, int ActorId, string ActorName, DateTime OccurredUtc);

/// <summary>
/// A null NextOffset or NextActivityOffset means that list has no further page.
/// </summary>
public sealed record ObjectCommentPage(IReadOnlyList<ObjectCommentEntry> Comments, IReadOnlyList<ObjectCommentActivity> Activity, int? NextOffset, int? NextActivityOffset);

/// <summary>
/// Created is false when no new comment was made.
/// </summary>
public sealed record ObjectCommentAddResult(ObjectCommentEntry Comment, bool Created, int? ReplyAuthorId = null);

/// <summary>
/// A person that can be mentioned in a comment: user id, display name and sign-in name.
/// </summary>
public sealed record ObjectCommentPerson(int Id, string Name, string SamName);
