/*
 * Holds a result feedback page's state: an optional selection, preview and error beside a request
 * that starts as a new instance.
 */
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ResultFeedback
{
	public sealed class ResultFeedbackViewModel
	{
		public ResultFeedbackSelection? Selection { get; set; }
		public ResultFeedbackRequest Request { get; set; } = new();
		public ResultFeedbackPreview? Preview { get; set; }
		public string? Error { get; set; }
	}
}
