/*
 * Turns requirement chapters into test cases under a destination test unit, walking each selected
 * chapter and its descendants depth first. Create checks its input and hands each non-null root
 * chapter to CreateCore, which shares one set of visited chapter IDs and one result object across
 * the whole walk. For each chapter, CreateCore applies the caller's filter and the project's
 * review rule, then calls CreateOneTestCase. That method stores a test case, copies the chapter's
 * content into it and adds a primary variant. With KeepTreeStructure set, a test unit is made for
 * every visited chapter that has children, so the output mirrors the chapter tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.Sys;
using ZetaHtmlEditControl.Code.Html;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.TestCaseCreation
{
    public sealed class TestCasesFromRequirementsCreatorController
    {
        #region Private members

        private Project project;
        private Cancelable cancelable;

        #endregion

        #region Constructor

        public TestCasesFromRequirementsCreatorController(
            Project project, Cancelable cancelable)
        {
            this.project = project;
            this.cancelable = cancelable;
        }

        #endregion

        #region Create

        /// <summary>
        /// Throws ArgumentNullException when information or its Destination is null; null entries
        /// in ReqChapters are skipped without being counted. Because the visited-ID set spans all
        /// roots, a chapter reached from two selected roots yields only one test case.
        /// </summary>
        public TestCasesFromRequirementsCreatorResult Create(
            TestCasesFromRequirementsCreatorInformation information)
        {
            ArgumentNullException.ThrowIfNull(information);

            ArgumentNullException.ThrowIfNull(information.Destination);

            TestCasesFromRequirementsCreatorResult result =
                new TestCasesFromRequirementsCreatorResult();

            HashSet<int> duplicateCheckReqChapterIDs =
                new HashSet<int>();

            foreach (ReqChapter reqChapter in information.ReqChapters.Where(x => x != null))
            {
                CreateCore(duplicateCheckReqChapterIDs, result, 
                    information.Destination, reqChapter,
                    information.KeepTreeStructure, information.CanCreateFromChapter);
            }

            return result;
        }

        private void CreateCore(
            HashSet<int> duplicateCheckReqChapterIDs,
            TestCasesFromRequirementsCreatorResult result,
            TestUnit destination, ReqChapter reqChapter, bool keepTreeStructure,
            Func<ReqChapter, bool> canCreateFromChapter)
        {
            CancelHelper.CheckThrowCancel(cancelable);

            // A chapter rejected by the caller's filter counts as one failure, and its children
            // are not visited at all, so a rejected parent hides its whole subtree.
            if (canCreateFromChapter != null && canCreateFromChapter(reqChapter) == false)
            {
                result.FailedCount++;
            }
            else
            {
                if (CanUseRequirementChapter(reqChapter))
                {
                    // Add returns false for an ID already seen; such a repeat counts as neither
                    // success nor failure, but its children are still walked.
                    if (duplicateCheckReqChapterIDs.Add(reqChapter.ID))
                    {
                        TestCase testCase = CreateOneTestCase(destination, reqChapter);

                        result.SuccessCount++;

                        if (result.FirstTestCase == null)
                        {
                            result.FirstTestCase = testCase;
                        }
                    }
                }
                else
                {
                    // Blocked by the review rule: counted as a failure, yet the walk still goes on
                    // to the children.
                    result.FailedCount++;
                }

                var childChapters = reqChapter.ChildChapters;
                if (childChapters.Count > 0)
                {
                    // Without KeepTreeStructure all descendants land flat in the same destination
                    // unit.
                    var newParentTestUnit = destination;

                    if (keepTreeStructure)
                    {
                        // The new unit is titled after the chapter and stored before the children
                        // are processed. It is made even when none of the children passes the
                        // checks.
                        newParentTestUnit = project.TestUnitManager.CreateNewTestUnit();

                        newParentTestUnit.Parent = destination;

                        newParentTestUnit.Title = ((ITitle)reqChapter).Title;

                        newParentTestUnit.OrderPosition = Base.DBObjectBase.GetOrderPositionForNewItem(newParentTestUnit.GetType());

                        newParentTestUnit.Store();
                    }

                    foreach (ReqChapter childChapter in childChapters)
                    {
                        CreateCore(
                            duplicateCheckReqChapterIDs, result,
                            newParentTestUnit, childChapter, keepTreeStructure, 
                            canCreateFromChapter);
                    }
                }
            }
        }

        /// <summary>
        /// True when review is off, when unreviewed items may be used, or when the chapter's review
        /// state is ReadyToTest. For example, with review on and unreviewed use off, a chapter in
        /// any other state is refused.
        /// </summary>
        private bool CanUseRequirementChapter(ReqChapter reqChapter)
        {
            return 
                !project.Settings.ReviewSettings.EnableReview ||
                project.Settings.ReviewSettings.AllowUsageOfUnreviewedItems ||
                ((Reviews.IReviewable)reqChapter).ReviewState == Reviews.ReviewItemState.ReadyToTest;
        }

        /// <summary>
        /// The case is stored once before it is linked to the chapter. It is stored again after its
        /// raw description, attachments, attributes and chain elements are copied from the chapter.
        /// The variant is created last, pointing at the stored case and marked primary.
        /// </summary>
        private TestCase CreateOneTestCase(TestUnit destination,
            ReqChapter reqChapter)
        {
            TestCase testCase = project.TestCaseManager.CreateNewTestCase();

            testCase.TestUnit = destination;

            testCase.Title = ((ITitle)reqChapter).Title;

            testCase.Description = reqChapter.Description;

            testCase.OrderPosition = Base.DBObjectBase.GetOrderPositionForNewItem(testCase.GetType());

            testCase.Store();

            var linker = new Chaining.ChainingManager(project);
            linker.LinkChainElementToOtherChainElement(testCase, reqChapter);

            // Copy the requirement HTML raw content with its image placeholders, but with new pictures
            string chapterDescription = project.Settings.TextEditorMode == Projects.Settings.TextEditorMode.Markdown
                ? reqChapter.GetDescriptionRaw(ImageExpandMode.KeepPlaceHolders)
                : null;
            // In Markdown mode an empty raw description falls back to the chapter's rendered
            // description, as does every description in any other mode; image placeholders are
            // kept either way.
            if (string.IsNullOrEmpty(chapterDescription))
                chapterDescription = ((IDescriptionAware)reqChapter).GetDescription(ImageExpandMode.KeepPlaceHolders);
            testCase.DescriptionRaw = InlineImageCopyController.CopyInlineImages(
                reqChapter, testCase, chapterDescription, InlineImageCopyController.RenameKind.Auto);

            AttachmentCloneController.CopyAttachmentsFrom(testCase, project, reqChapter);

            AttributeCloneController.CopyAttributesFrom(testCase, project, reqChapter);

            Chaining.ChainingManager.CopyChainElementsFrom(testCase, reqChapter);

            testCase.Store();

            TestCaseVariant testCaseVariant = project.TestCaseManager.CreateNewTestCaseVariant();

            testCaseVariant.TestCase = testCase;

            testCaseVariant.IsPrimary = true;

            testCaseVariant.Store();

            return testCase;
        }

        #endregion
    }
}
