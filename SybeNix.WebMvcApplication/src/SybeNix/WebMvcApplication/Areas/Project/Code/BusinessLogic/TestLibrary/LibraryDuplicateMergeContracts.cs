/*
 * Request and option records for merging one duplicate test case into another.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record LibraryDuplicateMergeRequest(
	int SourceCaseId,
	int TargetCaseId,
	bool IncludeVariants = false,
	int? ArchiveUnitId = null);

public sealed record LibraryDuplicateArchiveOption(int Id, string Title);
