/*
 * Result of an attachment check: an outcome code, the test case and attachment involved, and a
 * message; success means the code is Succeeded.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryAttachmentValidation(TestLibraryAttachmentCode Code, SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase TestCase, SybeNix.Runtime.Code.BusinessLogic.Attachments.Attachment Attachment, string Message)
{
    public bool IsSuccess => Code == TestLibraryAttachmentCode.Succeeded;
}
