/*
 * Builds the rows of one user's review inbox for a project. CreateItems returns an empty list when
 * review is turned off in the project settings. Otherwise it takes the items the project's review
 * manager returns for the user, maps each one to a row view model, and sorts the rows by type
 * caption, then parent path, then name. Each row's icon class and link are chosen from the item's
 * table name, and its latest comment is flattened to a single line of text.
 */
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reviews;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Reviews
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// Helper for <see cref="ReviewListViewModel"/>.
    /// </summary>
    public sealed class ReviewListViewModelHelper
    {
        readonly Project _project;
        readonly User _user;

        /// <summary>
        /// Creates a helper for the user-specific review inbox.
        /// </summary>
        public ReviewListViewModelHelper(Project project, User user)
        {
            _project = project;
            _user = user;
        }

        /// <summary>
        /// Creates all pending review inbox items.
        /// </summary>
        public System.Collections.Generic.List<ReviewItemInListViewModel> CreateItems()
        {
            // The check runs before the review manager is called, so a disabled project never
            // queries it.
            if (!_project.Settings.ReviewSettings.EnableReview)
            {
                return new System.Collections.Generic.List<ReviewItemInListViewModel>();
            }

            return _project.ReviewManager
                .GetItemsToReviewForUser(_user, null)
                .Select(CreateItem)
                .OrderBy(x => x.TypeCaption)
                .ThenBy(x => x.ParentPath)
                .ThenBy(x => x.Name)
                .ToList();
        }

        static ReviewItemInListViewModel CreateItem(IReviewable reviewable)
        {
            return new ReviewItemInListViewModel
            {
                ExpectedRevisionFingerprint = ReviewRevisionGuard.Fingerprint(reviewable),
                Id = $"{reviewable.ReviewItemTableName}-{reviewable.ReviewItemID}",
                ObjectId = reviewable.ReviewItemID,
                ObjectTableName = reviewable.ReviewItemTableName,
                Name = reviewable.ReviewItemName ?? string.Empty,
                TypeCaption = reviewable.ReviewItemUserReadableType ?? string.Empty,
                ParentPath = reviewable.ReviewItemVisualParentPath ?? string.Empty,
                ReviewState = reviewable.UserReadableReviewItemEditState ?? string.Empty,
                MostRecentComment = CreatePlainTextComment(reviewable.ReviewMostRecentComment),
                IconCssClass = CreateIconCssClass(reviewable),
                TargetUrl = CreateTargetUrl(reviewable),
                CanPerformReview = reviewable.ReviewState == ReviewItemState.StartReview
            };
        }

        /// <summary>
        /// Creates a target URL for supported requirement and test-case review rows.
        /// </summary>
        public static string CreateTargetUrl(IReviewable reviewable)
        {
            // Only two table names get a link, e.g. TestCases with ID 7 gives
            // "/project/test-library/case/7"; any other table gets an empty string.
            return reviewable.ReviewItemTableName switch
            {
                "ReqChapters" => $"/project/requirements/chapter/{reviewable.ReviewItemID}",
                "TestCases" => $"/project/test-library/case/{reviewable.ReviewItemID}",
                _ => string.Empty
            };
        }

        /// <summary>
        /// Creates a one-line plain-text version of the review comment.
        /// </summary>
        public static string CreatePlainTextComment(string html)
        {
            // HTML judged empty returns early, so it is never converted.
            if (SybeNixHtmlHelper.IsHtmlEmpty(html))
            {
                return string.Empty;
            }

            // Line breaks become spaces so the comment fits on one row.
            var text = SybeNixHtmlHelper.ConvertHtmlToPlainText(html ?? string.Empty)
                .Replace("\r", " ")
                .Replace("\n", " ")
                .Trim();

            // Splitting on spaces with empty entries removed collapses runs of spaces, e.g. "a
            // b" becomes "a b"; tabs are left as they are.
            return string.Join(" ", text.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries));
        }

        static string CreateIconCssClass(IReviewable reviewable)
        {
            // Tables other than the two named ones fall back to the generic check-square icon.
            return reviewable.ReviewItemTableName switch
            {
                "ReqChapters" => "bi-text-paragraph",
                "TestCases" => "bi-file-text",
                _ => "bi-check2-square"
            };
        }
    }
}
