namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
	/// <summary>
	/// One row in the attachments list: display name, file name, remarks, whether the file
	/// exists, its size in bytes and whether it is dynamically linked.
	/// </summary>
	public sealed record TestResultAttachmentItem(
		int Id,
		string DisplayName,
		string FileName,
		string Remarks,
		bool FileExists,
		long ByteLength,
		bool IsDynamicallyLinked);
}
