/*
 * Immutable record holding one result definition's id, title, mode and position.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record TestResultDefinitionContext(int Id, string Title, string Mode, int OrderPosition);
