/*
 * Describes a review status report preview: success flag, message, title, unit and case counts,
 * and two lists. One list holds counts per review state, each with a key and caption, and the
 * other holds counts per named group.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary
{
    public sealed class TestLibraryReviewStatusReportPreviewResponseViewModel
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public int TestUnitCount { get; set; }
        public int TestCaseCount { get; set; }
        /// <summary>
        /// Both lists start empty, so a fresh response can be filled by appending without a null
        /// check.
        /// </summary>
        public List<TestLibraryReviewStatusReportStateSummaryViewModel> StateSummaries { get; set; } = new List<TestLibraryReviewStatusReportStateSummaryViewModel>();
        public List<TestLibraryReviewStatusReportGroupSummaryViewModel> GroupSummaries { get; set; } = new List<TestLibraryReviewStatusReportGroupSummaryViewModel>();
    }

    public sealed class TestLibraryReviewStatusReportStateSummaryViewModel
    {
        /// <summary>
        /// The key is kept apart from the caption, so a state's identifier and its display text can
        /// differ.
        /// </summary>
        public string Key { get; set; } = string.Empty;
        public string Caption { get; set; } = string.Empty;
        public int Count { get; set; }
    }

    public sealed class TestLibraryReviewStatusReportGroupSummaryViewModel
    {
        public string Name { get; set; } = string.Empty;
        public int Count { get; set; }
    }
}
