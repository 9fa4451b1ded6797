using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.PortableArchive;

/// <summary>
/// Record equality compares these array members by reference, so two archives with equal contents
/// but separate arrays are not equal.
/// </summary>
public sealed record PortableArchiveData(
    Guid SourceProjectId,
    PortableNode[] Nodes,
    PortableLink[] Links,
    PortableRun Run,
    PortableFile[] Files,
    string[] Omissions);

/// <summary>
/// Optional text fields default to null and Primary to false, so a node can be built from its first
/// five values alone.
/// </summary>
public sealed record PortableNode(
    string Id,
    string Kind,
    string ParentId,
    string Title,
    int Order,
    string? Description = null,
    string? Prerequisites = null,
    string? Steps = null,
    string? Expected = null,
    bool Primary = false);

public sealed record PortableLink(string Kind, string From, string To);

/// <summary>
/// Each archive carries exactly one run.
/// </summary>
public sealed record PortableRun(
    string Id,
    string Title,
    string PlanTitle,
    string Environment,
    DateTime Started,
    DateTime Finished,
    PortableExecution[] Executions);
