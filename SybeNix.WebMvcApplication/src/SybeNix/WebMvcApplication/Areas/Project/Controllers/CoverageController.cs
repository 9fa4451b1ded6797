/*
 * Serves a project's coverage matrix, which maps requirements to test cases per environment,
 * either as an HTML view or as an xlsx download. Both GET routes share Read. Read validates the
 * filter, resolves the current project and an active user, and then asks CoverageMatrixService for
 * the matrix. For export, CreateWorkbook writes one row per requirement and test-case pair, with
 * one column per environment, and adds a second sheet of totals. CellText formats each status
 * cell, and every label comes from CoverageLocalization.
 */
using System.Globalization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NToastNotify;
using RuntimeWebMain.Services;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Coverage;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.Code.Services;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Code.Http.AnonymousId;
using SybeNix.WebMvcApplication.Localization;
using DevExpress.Spreadsheet;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;

[Area("Project")]
[Authorize(Policy = "project")]
[ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
[Route("project/coverage")]
public sealed class CoverageController(
	IHttpContextAccessor httpContextAccessor,
	IAppEnvironment environment,
	IAppSettings settings,
	IProjectAppRepositories repositories,
	IAuthorizationService authorizationService,
	ILogger<CoverageController> logger,
	IToastNotification toastNotification,
	IViewRenderService viewRenderer,
	IWebHostEnvironment webHostEnvironment,
	IMemoryCaching memoryCaching,
	IAnonymousIdFeature anonymousIdFeature)
	: ProjectMvcBaseController(httpContextAccessor, environment, settings, repositories, authorizationService,
		logger, toastNotification, viewRenderer, webHostEnvironment, memoryCaching, anonymousIdFeature)
{
	[HttpGet("")]
	public IActionResult Index([FromQuery] Guid? releaseId, [FromQuery] string? filter, [FromQuery] bool fromTicketSystem = false) => Read(releaseId, filter, fromTicketSystem, false);

	[HttpGet("export")]
	public IActionResult Export([FromQuery] Guid? releaseId, [FromQuery] string? filter, [FromQuery] bool fromTicketSystem = false) => Read(releaseId, filter, fromTicketSystem, true);

	/// <summary>
	/// Checks run in order. An invalid model state or a filter that TryFilter rejects gives 400, a
	/// missing project gives the project-not-found result, and an unknown or inactive user gives
	/// 403. The matrix is built only after all three pass.
	/// </summary>
	private IActionResult Read(Guid? releaseId, string? filter, bool fromTicketSystem, bool export) => DoCallExceptionWrapped(() =>
	{
		if (!ModelState.IsValid || !CoverageMatrixService.TryFilter(filter, out var model))
			return BadRequest();

		var project = this.GetCurrentProject();
		if (project is null)
			return ProjectNotFound();

		var user = project.UserManager.GetUserByID(this.GetCurrentUserId());
		if (user is null || !user.IsActive)
			return HttpForbiddenResult();

		// The request's abort token is handed to the read, and a null matrix is answered as
		// forbidden.
		var matrix = new CoverageMatrixService().Read(project, user, releaseId, model, HttpContext.RequestAborted, fromTicketSystem);
		if (matrix is null)
			return HttpForbiddenResult();

		ViewData["ProjectName"] = project.Name;
		ViewData["FromTicketSystem"] = fromTicketSystem;
		if (!export)
			return View("Index", matrix);
		// The download name is the localized title plus .xlsx, sent with the OpenXML spreadsheet
		// MIME type.
		return File(CreateWorkbook(matrix), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
			CoverageLocalization.Get("Title") + ".xlsx");
	});

	private static byte[] CreateWorkbook(CoverageMatrix matrix)
	{
		using var workbook = new Workbook();
		var sheet = workbook.Worksheets[0];
		sheet.Name = CoverageLocalization.Get("Title");
		sheet.Cells[0, 0].Value = CoverageLocalization.Get("Requirement");
		sheet.Cells[0, 1].Value = CoverageLocalization.Get("TestCase");
		// Columns 0 and 1 hold the requirement and the test case, so environment i goes to column
		// i + 2. With three environments, the header spans columns 0 to 4.
		for (var column = 0; column < matrix.Environments.Count; column++)
			sheet.Cells[0, column + 2].Value = matrix.Environments[column].Name;

		var row = 1;
		foreach (var requirement in matrix.Rows)
		{
			// A requirement with no test cases still gets exactly one row, marked as without test,
			// and its environment columns stay empty.
			if (requirement.TestCases.Count == 0)
			{
				sheet.Cells[row, 0].Value = requirement.Title;
				sheet.Cells[row++, 1].Value = CoverageLocalization.Get("WithoutTest");
				continue;
			}
			// Otherwise the requirement title repeats on each row, one row per test case.
			foreach (var testCase in requirement.TestCases)
			{
				sheet.Cells[row, 0].Value = requirement.Title;
				sheet.Cells[row, 1].Value = testCase.Title;
				for (var column = 0; column < matrix.Environments.Count; column++)
				{
					var environment = matrix.Environments[column];
					// Cells are matched by environment id, not by position. An environment with no
					// cell for this test case yields null, which CellText shows as not assessable.
					var cell = testCase.Cells.FirstOrDefault(item => item.EnvironmentId == environment.Id);
					sheet.Cells[row, column + 2].Value = CellText(cell);
				}
				row++;
			}
		}

		// Totals go on a second sheet as label and value pairs, one per row in the order of the
		// array.
		var total = workbook.Worksheets.Add(CoverageLocalization.Get("Total"));
		var values = new[] {("Requirement", matrix.Totals.Requirements), ("WithoutTest", matrix.Totals.WithoutTest),
			("WithoutResult", matrix.Totals.WithoutResult), ("Failed", matrix.Totals.Failed),
			("NotAssessable", matrix.Totals.NotAssessable)};
		for (var item = 0; item < values.Length; item++)
		{
			total.Cells[item, 0].Value = CoverageLocalization.Get(values[item].Item1);
			total.Cells[item, 1].Value = values[item].Item2;
		}

		// Formatting is applied after the cells are filled, and only the main sheet's header row
		// is made bold.
		sheet.Rows[0].Font.Bold = true;
		sheet.Columns[0].WidthInCharacters = 42;
		sheet.Columns[1].WidthInCharacters = 42;
		for (var column = 0; column < matrix.Environments.Count; column++)
			sheet.Columns[column + 2].WidthInCharacters = 48;
		total.Columns[0].WidthInCharacters = 25;
		// The workbook is saved to memory and copied out as a byte array before it is disposed at
		// the end of the method.
		using var stream = new MemoryStream();
		workbook.SaveDocument(stream, DocumentFormat.Xlsx);
		return stream.ToArray();
	}

	/// <summary>
	/// Joins the localized status name, result, run, recording time and tester with a middle dot,
	/// dropping null or whitespace parts. A cell with only a status and a tester reads as status ·
	/// tester. The time uses the invariant universal sortable pattern.
	/// </summary>
	private static string CellText(CoverageCell? cell)
	{
		if (cell is null) return CoverageLocalization.Get("NotAssessable");
		const string separator = " · ";
		return string.Join(separator, new[] {CoverageLocalization.Get(cell.Status.ToString()), cell.ResultTitle,
			cell.RunTitle, cell.RecordedUtc?.ToString("u", CultureInfo.InvariantCulture), cell.Tester}
			.Where(value => !string.IsNullOrWhiteSpace(value)));
	}
}
