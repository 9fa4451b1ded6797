/*
 * Carries one quick-capture request: parent unit, mode, pasted text, title.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record LibraryQuickCaptureInput(int ParentUnitId, string Mode, string Text, string Title);
