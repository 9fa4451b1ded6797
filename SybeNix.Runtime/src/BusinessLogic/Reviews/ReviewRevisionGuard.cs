/*
 * Guards review actions on test cases against concurrent edits by comparing revision fingerprints
 * before and after the action runs. A fingerprint combines the head revision's ID and content
 * hash. Execute checks it against the caller's expected value and checks that the live test case
 * still matches its head, all inside a ReleaseReviewTransaction. Bind stamps a review history
 * entry with the head revision it refers to. When the TestCaseRevisions table is absent, all of
 * these checks are skipped.
 */
using System;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.Reviews
{
    public static class ReviewRevisionGuard
    {
        public static string Fingerprint(IReviewable reviewable)
        {
            var testCase = reviewable as TestCase;
            // Null means no revision tracking applies: the object is not a test case, is a quick
            // test case, or the revision table is missing. An empty string means tracking applies
            // but there is no head revision yet. Otherwise head 12 with hash abc gives 12:abc.
            if (testCase == null || testCase.IsQuick || !testCase.Project.DataQuerier.ContainsTable("TestCaseRevisions"))
            {
                return null;
            }

            var head = TestCaseVersionService.GetHeadCore(testCase.Project, testCase.ID);
            return head == null ? "" : head.ID + ":" + head.ContentHash;
        }

        public static void Execute(IReviewable reviewable, string expected, Action action)
        {
            var project = ((DBObjectBase)reviewable).Project;
            if (!project.DataQuerier.ContainsTable("TestCaseRevisions"))
            {
                action();
                return;
            }

            // A transaction is created only when none is current, so a nested call joins the outer
            // one and only the owner commits. If any check throws, the using block disposes the
            // transaction without Commit.
            using (var transaction = ReleaseReviewTransaction.Current(project) == null ? new ReleaseReviewTransaction(project) : null)
            {
                var actual = Fingerprint(reviewable);
                if (actual != null && !string.Equals(actual, expected, StringComparison.Ordinal))
                {
                    throw TestCaseVersionService.Error("Conflict");
                }

                CheckLiveContent(reviewable);
                action();
                CheckLiveContent(reviewable);
                // This second comparison catches an action that moved the head, for example from
                // 12:abc to 13:def, while the caller expected 12:abc.
                if (actual != null && !string.Equals(Fingerprint(reviewable), expected, StringComparison.Ordinal))
                {
                    throw TestCaseVersionService.Error("Conflict");
                }

                if (transaction != null)
                {
                    transaction.Commit();
                }
            }
        }

        private static void CheckLiveContent(IReviewable reviewable)
        {
            var testCase = reviewable as TestCase;
            if (testCase != null && !testCase.IsQuick && !TestCaseVersionService.MatchesLiveContent(testCase, TestCaseVersionService.GetHeadCore(testCase.Project, testCase.ID)))
            {
                throw TestCaseVersionService.Error("ReviewContentChanged");
            }
        }

        internal static void Bind(ReviewItem history)
        {
            if (history.ObjectType != "TestCases" || !history.Project.DataQuerier.ContainsTable("TestCaseRevisions"))
            {
                return;
            }

            var testCase = history.Project.TestCaseManager.GetTestCaseByID(history.ObjectID);
            if (testCase == null || testCase.IsQuick)
            {
                return;
            }

            CheckLiveContent(testCase);
            var head = TestCaseVersionService.GetHeadCore(history.Project, testCase.ID);
            // A history entry already bound to a revision must still point at the current head by
            // both ID and hash.
            if (history.SourceTestCaseRevisionID != null && (head == null || head.ID != history.SourceTestCaseRevisionID || head.ContentHash != history.SourceTestCaseRevisionHash))
            {
                throw TestCaseVersionService.Error("Conflict");
            }

            history.SourceTestCaseRevisionID = head == null ? null : head.ID;
            history.SourceTestCaseRevisionHash = head == null ? null : head.ContentHash;
        }
    }
}
