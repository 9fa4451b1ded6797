/*
 * Signals, as an InvalidOperationException, that a referenced planning object is missing or has
 * been replaced.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

public sealed class ProjectTrashPlanningReferenceUnavailableException : InvalidOperationException {
    public ProjectTrashPlanningReferenceUnavailableException()
        : base("A referenced planning object is missing or has been replaced.") { }
}
