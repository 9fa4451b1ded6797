using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Immutable context snapshot for test-case dependency generation.
/// </summary>
public sealed record TestCaseDependencyContext(int SourceTestCaseId, string SourceTitle, string SourcePath, int MaximumDependencyCount, System.Collections.Generic.IReadOnlyList<TestCaseDependencyContextItem> Dependencies, System.Collections.Generic.IReadOnlyList<string> AllowedDirections);

/// <summary>
/// Immutable context snapshot for one dependency.
/// </summary>
public sealed record TestCaseDependencyContextItem(int DependencyId, int TargetTestCaseId, string TargetTitle, string TargetPath, int OrderPosition, string Rule = "Hint");
