/*
 * Packages the outcome of a command that changes a test planning tree as a status code, an
 * optional item and a changed flag, with factories for success and failure.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Einheitliches Ergebnis für Commands, die einen Testplanungsbaum verändern.
/// </summary>
public sealed record TestPlanningStructureResult<T>(
    TestPlanningStructureCode Code,
    T? Item,
    bool WasChanged) where T : DBObjectBase
{
    /// <summary>
    /// Both factories leave this null; only an object initializer or a with expression sets it.
    /// </summary>
    public Guid? TrashEntryId { get; init; }

    public static TestPlanningStructureResult<T> Success(T item, bool wasChanged = true)
        => new(TestPlanningStructureCode.Succeeded, item, wasChanged);

    /// <summary>
    /// A failure carries no item and reports nothing as changed.
    /// </summary>
    public static TestPlanningStructureResult<T> Failure(TestPlanningStructureCode code)
        => new(code, null, false);
}
