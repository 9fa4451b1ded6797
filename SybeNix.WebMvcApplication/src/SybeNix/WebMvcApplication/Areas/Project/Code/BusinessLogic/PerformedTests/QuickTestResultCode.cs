/*
 * Result codes for quick test result input, covering row, cell, payload size, duration and
 * attribute checks. Success is an alias of Succeeded.
 */
using DevExpress.Spreadsheet;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public enum QuickTestResultCode
{
	Succeeded,
	TargetNotFoundOrDenied,
	QuickStyleNotFound,
	TooManyRowsOrFields,
	InvalidRows,
	InvalidCells,
	InvalidCellValue,
	RequiredCellMissing,
	CellTextTooLong,
	PayloadTooLarge,
	DurationOutOfRange,
	InvalidAttributes,
	Success = Succeeded
}
