namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
	/// <summary>
	/// The two metadata fields of an attachment exactly as they were persisted.
	/// </summary>
	internal sealed record TestResultAttachmentMetadataSnapshot(
		string DisplayName,
		string Remarks);
}
