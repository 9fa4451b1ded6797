/*
 * Checks a release overview model against text length limits and turns HTML into PDF bytes through
 * a temporary file. Validate adds up the decision comment and open points, the titles, and the
 * first four findings and sources. It throws a comparison exception carrying a message key when
 * any limit is passed. CreateContent allows one export at a time per process, and a second caller
 * fails at once instead of waiting. Each export writes into its own GUID-named temp directory,
 * which is removed afterwards.
 */
using Microsoft.Extensions.Logging;
using SybeNix.RuntimeBase.Code.HtmlToPdf;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public static class ReleaseOverviewPdf {
	public const string ViewPath = "~/Areas/Project/Views/ReleaseReview/OverviewPdf.cshtml";
		/// <summary>
		/// The semaphore has one slot, so at most one PDF is generated at a time.
		/// </summary>
		private static readonly SemaphoreSlim ExportGate = new(1, 1);
		public static void Validate(ViewModels.ReleaseReview.ReleaseOverviewViewModel model) {
			var findingText = model.Decision?.Comment.Length ?? 0;
			findingText += model.Decision?.OpenPoints.Sum(point => point.Length) ?? 0;
			var assignmentText = (model.Report?.Context.Title.Length ?? 0) + model.ProjectTitle.Length;
			// For example, a 1500-character comment plus open points of 200 and 150 characters
			// gives 1850, which exceeds 1800 and throws.
			if (findingText > 1800 ||
				assignmentText > 500 ||
				(model.Report?.Findings.Take(4).Any(item => item.Title.Length + item.VariantTitle.Length + item.ResultTitle.Length > 400) ?? false) ||
				(model.Report?.Sources.Take(4).Any(item => item.TestPlanTitle.Length + item.TestRunTitle.Length + item.EnvironmentTitle.Length > 350) ?? false))
				throw new ProjectReleaseComparisonException(nameof(ReleaseComparisonMessage.OverviewTextTooLong));
		}
		public static byte[] CreateContent(string html, ILogger logger) {
			// Wait(0) returns false at once if another export holds the slot, so busy requests
			// fail fast.
			if (!ExportGate.Wait(0))
				throw new ProjectReleaseComparisonException(nameof(ReleaseComparisonMessage.OverviewExportBusy));
			var directory = Path.Combine(Path.GetTempPath(), $"garravio-release-overview-{Guid.NewGuid():N}");
			var path = Path.Combine(directory, "overview.pdf");
			try {
				Directory.CreateDirectory(directory);
				new HtmlToPdfGenerator().GeneratePdf(new HtmlToPdfGeneratorInformation {
					Html = html,
					DestinationPdfFilePath = path,
					PrintFooterPageNumbers = true,
					MediaType = "print"
				});
				return File.ReadAllBytes(path);
			} finally {
				// Only IO and access failures during cleanup are logged and swallowed, so a
				// leftover temp directory does not fail an export that otherwise succeeded.
				try {
					if (Directory.Exists(directory))
						Directory.Delete(directory, true);
				} catch (Exception exception) when (exception is IOException or UnauthorizedAccessException) {
					logger.LogWarning(exception, "Temporary release overview PDF cleanup failed.");
				} finally {
					// This is in the innermost finally, so the slot is freed after generation
					// errors, read errors and any cleanup exception.
					ExportGate.Release();
				}
			}
		}
	}
