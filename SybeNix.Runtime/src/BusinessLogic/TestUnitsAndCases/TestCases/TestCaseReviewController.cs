/*
 * Builds a plain-text listing of every review of a test case. CreateFullReview fetches the reviews
 * through the project's test case manager, writes a dashed line before each one formatted by
 * formatOneItem, and puts a separator between entries. A null or empty test case, or a result that
 * is empty after trimming, yields "-".
 */
using System;
using System.Text;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
    public class TestCaseReviewController
    {
        public string CreateFullReview(TestCase testCase)
        {
            if (DBObjectBase.IsNullOrEmpty(testCase))
            {
                return "-";
            }

            TestCaseReviewItemCollection reviewItems = testCase.Project.TestCaseManager.GetTestCaseReviewItemsForTestCase(testCase);
            StringBuilder result = new StringBuilder();
            foreach (TestCaseReviewItem rewiew in reviewItems)
            {
                if (result.Length > 0)
                {
                    result.Append(getSeparator());
                }
                result.AppendLine("----------------------------");
                result.Append(formatOneItem(rewiew));
            }

            // Trim removes the trailing newlines of the last entry. Between entries, the separator
            // adds two newlines after the one each entry already ends with.
            string v = result.ToString().Trim();
            if (v.Length > 0)
            {
                return v;
            }

            return "-";
        }

        /// <summary>
        /// Writes the reviewer's name, or a resource text holding the user ID when no such user is
        /// found. The review date follows in the current culture's short date and time format, then
        /// a blank line and the comment.
        /// </summary>
        public static string formatOneItem(TestCaseReviewItem item)
        {
            StringBuilder result = new StringBuilder();
            var user = item.Project.UserManager.GetUserByID(item.ReviewUserID);
            result.AppendLine(string.Format("{0} / {1:g}", user == null ? string.Format(Resources.TestCaseReviewController_formatOneItem_User__0_, item.ReviewUserID) : user.NameIntelli, item.ReviewDate));
            result.AppendLine();
            result.AppendLine(item.ReviewComment);
            return result.ToString();
        }

        private static string getSeparator()
        {
            return string.Format("{0}{0}", Environment.NewLine);
        }
    }
}
