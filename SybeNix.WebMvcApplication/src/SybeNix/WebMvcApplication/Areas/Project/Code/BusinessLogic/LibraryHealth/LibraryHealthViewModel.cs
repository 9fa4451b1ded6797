/*
 * Bundles an optional health report and error text with a query that defaults to a new instance.
 */
using RuntimeWebMain.QualityReports;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryHealth;

public sealed class LibraryHealthViewModel
{
	public LibraryHealthReport? Report { get; init; }
	public string? Error { get; init; }
	public LibraryHealthQuery Query { get; init; } = new();
}
