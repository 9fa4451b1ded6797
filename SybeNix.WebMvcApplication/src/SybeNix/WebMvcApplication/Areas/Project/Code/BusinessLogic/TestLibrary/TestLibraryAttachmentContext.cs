/*
 * Carries a test case's ID, its title and its list of attachment items.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryAttachmentContext(int TestCaseId, string TestCaseTitle, IReadOnlyList<TestLibraryAttachmentItem> Attachments);
