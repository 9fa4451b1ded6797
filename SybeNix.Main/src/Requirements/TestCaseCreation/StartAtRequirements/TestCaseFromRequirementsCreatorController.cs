/*
 * Turns requirement chapters into test cases. Create either walks every top-level chapter of the
 * document or starts at one chosen chapter, and DoCreate then recurses depth-first through all
 * child chapters. Each eligible chapter yields one stored test case via coreDoCreateOneTestCase,
 * which links it to the chapter, copies its content and adds a primary variant. A list of handled
 * chapter IDs and one result object are shared by the whole recursion of a Create call.
 */
using SybeNix.Main.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using System;
using System.Collections.Generic;

namespace SybeNix.Main.Requirements.TestCaseCreation.StartAtRequirements;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
public sealed class TestCaseFromRequirementsCreatorController
{
    private readonly Project _project;
    private readonly Cancelable _cancelable;

    public TestCaseFromRequirementsCreatorController(Project project, Cancelable cancelable)
    {
        _project = project;
        _cancelable = cancelable;
    }

    public TestCaseFromRequirementsCreatorResult Create(TestCaseFromRequirementsCreatorInformation infos)
    {
        TestCaseFromRequirementsCreatorResult cr = new();
        // Collects chapter IDs already turned into test cases during this call, so a chapter
        // reached again gets no second test case.
        List<int> duplicateCheckReqChapterIDs = new();

        // A null chapter means the whole document; otherwise only that chapter and its descendants
        // are processed.
        if (infos.ReqChapter == null)
        {
            // ALLE Elemente im Dokument Testfälle erstellen.
            foreach (ReqChapter rq in infos.ReqDocument.Chapters)
            {
                DoCreate(duplicateCheckReqChapterIDs, _project, _cancelable, ref cr, infos.Destination, rq, infos.KeepTreeStructure);
            }
        }
        else
        {
            // EIN Element erstellen.
            DoCreate(duplicateCheckReqChapterIDs, _project, _cancelable, ref cr, infos.Destination, infos.ReqChapter, infos.KeepTreeStructure);
        }

        return cr;
    }

    internal static void DoCreate(List<int> duplicateCheckReqChapterIDs, Project project, Cancelable cancelable, ref TestCaseFromRequirementsCreatorResult cr, TestUnit destination, ReqChapter reqChapter, bool keepTreeStructure)
    {
        // Checked before each chapter; test cases stored for earlier chapters remain.
        CancelHelper.CheckThrowCancel(cancelable);

        // A chapter is eligible when review is off, unreviewed items are allowed, or it is
        // approved. Example: review enabled, unreviewed not allowed, state not Approved gives
        // FailedCount + 1 and no test case, yet its children are still visited below.
        if (!project.Settings.ReviewSettings.EnableReview || project.Settings.ReviewSettings.AllowUsageOfUnreviewedItems || reqChapter.ReviewState == SybeNix.Runtime.Code.BusinessLogic.Reviews.ReviewItemState.Approved)
        {
            // A repeated chapter is skipped without counting as success or failure.
            if (!duplicateCheckReqChapterIDs.Contains(reqChapter.ID))
            {
                TestCase tc = coreDoCreateOneTestCase(project, destination, reqChapter);
                cr.SuccessCount += 1;
                duplicateCheckReqChapterIDs.Add(reqChapter.ID);

                // Because of the depth-first order, this is the test case of the first eligible
                // chapter in tree order.
                if (cr.FirstTestCase == null)
                {
                    cr.FirstTestCase = tc;
                }
            }
        }
        else
        {
            cr.FailedCount += 1;
        }

        // Rekursion
        ReqChapterCollection children = reqChapter.ChildChapters;
        // Leaf chapters end the recursion here.
        if (children.Count > 0)
        {
            TestUnit createdUnit;
            // Every chapter with children gets its own unit under the destination, even if that
            // chapter was rejected or a duplicate. Without the flag, all descendants land flat in
            // the same destination.
            if (keepTreeStructure)
            {
                createdUnit = project.TestUnitManager.CreateNewTestUnit();
                createdUnit.Parent = destination;
                createdUnit.Title = reqChapter.Title;
                createdUnit.OrderPosition = SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.GetOrderPositionForNewItem(createdUnit.GetType());
                createdUnit.Store();
            }
            else
            {
                createdUnit = destination;
            }

            foreach (ReqChapter rq in children)
            {
                DoCreate(duplicateCheckReqChapterIDs, project, cancelable, ref cr, createdUnit, rq, keepTreeStructure);
            }
        }
    }

    private static TestCase coreDoCreateOneTestCase(Project project, TestUnit destination, ReqChapter reqChapter)
    {
        TestCase tc = project.TestCaseManager.CreateNewTestCase();
        tc.TestUnit = destination;
        tc.Title = reqChapter.Title;
        tc.Description = reqChapter.Description;
        tc.OrderPosition = SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.GetOrderPositionForNewItem(tc.GetType());
        tc.Store();

        // Chain-Beziehung aufbauen
        ChainingManager cm = new(MainHost.Current.CurrentProject);
        cm.LinkChainElementToOtherChainElement(tc, reqChapter);

        // Description-Inline-Images kopieren
        tc.DescriptionRaw = InlineImageCopyController.CopyInlineImages(reqChapter, tc, reqChapter.DescriptionRaw, InlineImageCopyController.RenameKind.None);
        tc.Store();

        // Anhänge kopieren
        AttachmentCloneController.CopyAttachmentsFrom(tc, project, reqChapter);

        // Attribute kopieren
        AttributeCloneController.CopyAttributesFrom(tc, project, reqChapter);

        // IChainElements kopieren
        ChainingManager.CopyChainElementsFrom(tc, reqChapter);

        // primäre TestCaseVariant erstellen.
        var testCaseVariant = project.TestCaseManager.CreateNewTestCaseVariant();
        testCaseVariant.TestCase = tc;
        testCaseVariant.IsPrimary = true;
        testCaseVariant.Store();

        return tc;
    }
}
