using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Reports whether a project-local row could be resolved to a target test unit and
/// gives that test unit when it could.
/// </summary>
internal sealed record TestLibraryProjectImportTargetResolution(bool Succeeded, TestUnit? Target);
