
/*
 * Result codes for editing planned test variant content. They cover quick-row and quick-field
 * checks and oversized payloads; there are no aliases.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum PlannedTestVariantContentCode
{
	Succeeded,
	Denied,
	TargetNotFound,
	VariantNotFound,
	WrongVariantKind,
	QuickStyleMissing,
	InvalidInput,
	TooManyQuickRows,
	TooManyQuickFields,
	DuplicateQuickRowId,
	QuickRowNotFound,
	DuplicateQuickFieldId,
	QuickFieldNotFound,
	InvalidQuickValue,
	RequiredQuickValueMissing,
	PayloadTooLarge
}
