/*
 * Immutable records describe attachments: a target, an owner context holding path, URL and item
 * list, and each item's file name, existence, byte length and dynamic-link flag.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record PlanningAttachmentTarget(int Id, string Kind, string Title, string Path);

public sealed record PlanningAttachmentContext(int OwnerId, string OwnerKind, string OwnerTitle, string Path, string Url, IReadOnlyList<PlanningAttachmentItem> Attachments);

public sealed record PlanningAttachmentItem(int Id, string DisplayName, string FileName, string Remarks, bool FileExists, long ByteLength, bool IsDynamicallyLinked);
