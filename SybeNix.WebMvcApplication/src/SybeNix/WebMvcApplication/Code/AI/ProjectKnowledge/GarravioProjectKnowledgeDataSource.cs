/*
 * Builds two knowledge data sets from the open project: one for attachments and one for custom
 * attribute values, each limited to objects the current user may view. ReadAttachments gets its
 * parent objects from VisibleAttachmentParents, removes attachments reached through more than one
 * parent, and fills each item's content through ExtractContent. ExtractContent shares a note set
 * and a running extraction counter with its caller. ReadCustomAttributes does the same for
 * attribute owners and leaves out password fields. Every item carries a link and a dictionary of
 * values built from the shared project, user and link builder fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.ProjectKnowledge.Content;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

/// <summary>
/// Dynamically reads the currently opened project's database objects and linked files.
/// </summary>
public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
{
    private const int MaximumChangeImpactItems = 10000;
    private const int MaximumChangeLogEntries = 5000;
    private Project project;
    private User user;
    private IProjectAiChatLinkBuilder linkBuilder;
    private ILogger<GarravioProjectKnowledgeDataSource> logger;
    /// <summary>
    /// Lets test containers, test plans and test runs skip their tree controller view checks;
    /// requirements, test cases and planned test cases are still checked.
    /// </summary>
    private readonly bool isAdministrator;
    private const int MaximumProjectPermissionEntries = 10000;
    private ProjectKnowledgeDataSet? testCaseMetadata;
    private const int MaximumSearchItemsPerEntity = 5000;
    private const int MaximumProjectSearchItems = 50000;
    private const int MaximumSearchSummaryCharacters = 600;
    /// <summary>
    /// Produces one item per distinct visible attachment, with extracted text where extraction is
    /// allowed, and collects any skip or failure reasons as data set notes.
    /// </summary>
    private ProjectKnowledgeDataSet ReadAttachments(CancellationToken cancellationToken)
    {
        // Ordinal set, so a note raised by many attachments appears only once in the result.
        var notes = new HashSet<string>(StringComparer.Ordinal);
        var extractor = new ProjectContentExtractor();
        // Passed by ref into ExtractContent so the 50-file extraction cap counts across the whole
        // query, not per attachment.
        var extractedFileCount = 0;
        var items = VisibleAttachmentParents()
            .SelectMany(parent => project.AttachmentManager.GetAttachmentsForObject(parent).Select(attachment => new { Parent = parent, Attachment = attachment }))
            .GroupBy(pair => pair.Attachment.ID).Select(group => group.First())
            .Select(pair =>
            {
                // Runs once per attachment before the possibly slow extraction, so a cancelled
                // query stops between files.
                cancellationToken.ThrowIfCancellationRequested();
                var attachment = pair.Attachment;
                var content = ExtractContent(attachment, extractor, notes, ref extractedFileCount, cancellationToken);
                // A blank readable name falls back to the file name: a name of "  " with file
                // "spec.pdf" gives "spec.pdf", and if both are null the title is empty.
                var title = string.IsNullOrWhiteSpace(attachment.UserReadableName) ? attachment.FileName ?? string.Empty : attachment.UserReadableName;
                var parentEntity = AttachmentParentEntity(pair.Parent);
                return Item("attachment", attachment.ID, title, linkBuilder.Attachment(attachment.ID), new Dictionary<string, object?>
                {
                    ["id"] = attachment.ID,
                    ["name"] = title,
                    ["extension"] = attachment.FileExtension ?? string.Empty,
                    ["byteLength"] = attachment.FileSize,
                    ["parentType"] = parentEntity,
                    ["parentId"] = pair.Parent.ID,
                    ["parentTitle"] = AttachmentParentTitle(pair.Parent),
                    ["content"] = content
                });
            }).ToList();

        return DataSet("attachment", "sichtbare Anhänge", items, linkBuilder.ProjectHome(), notes.ToArray());
    }

    /// <summary>
    /// Lazy iterator, so each group's view checks run only as the caller enumerates. The yield
    /// order is folders, documents, chapters, containers, cases, plans, runs, planned cases, then
    /// results with their details.
    /// </summary>
    private IEnumerable<IAttachmentAware> VisibleAttachmentParents()
    {
        // When requirements are disabled, all three requirement parent kinds are left out.
        if (project.Settings.RequirementsEnabled)
        {
            var folders = new ReqFolderTreeController(project, user);
            foreach (var folder in project.RequirementsManager.GetAllReqFolders().Where(folders.CanViewFolder))
                yield return folder;

            var documents = new ReqDocumentTreeController(project, user);
            foreach (var document in project.RequirementsManager.GetAllReqDocuments().Where(documents.CanViewDocument))
                yield return document;

            var chapters = new ReqChapterTreeController(project, user);
            foreach (var chapter in project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(chapters.CanViewChapter))
                yield return chapter;
        }

        var containers = new TestContainerTreeController(project, user);
        foreach (var container in project.TestContainerManager.GetAllTestContainersDeepFlat()
            .Where(container => isAdministrator || containers.CanViewTestContainer(container)))
            yield return container;

        var cases = new TestCaseTreeController(project, user);
        foreach (var testCase in project.TestCaseManager.GetAllTestCasesDeepFlat().Where(cases.CanViewTestCase))
            yield return testCase;

        var plans = new TestPlanTreeController(project, user);
        foreach (var plan in project.TestPlanManager.GetAllTestPlansDeepFlat()
            .Where(plan => isAdministrator || plans.CanViewTestPlan(plan)))
            yield return plan;

        var runs = new TestRunTreeController(project, user);
        foreach (var run in project.TestRunManager.GetAllTestRunsDeepFlat()
            .Where(run => isAdministrator || runs.CanViewTestRun(run)))
            yield return run;

        var plannedControllers = new PlannedTestCaseTreeController(project, user);
        foreach (var planned in project.TestRunManager.GetAllPlannedTestCasesDeepFlat().Where(plannedControllers.CanViewPlannedTestCase))
            yield return planned;

        // A result counts as visible only if ReadTestResults returns its "id"; that value must
        // convert to an int. The inner read uses CancellationToken.None, so the caller's token
        // does not stop it.
        var visibleResultIds = ReadTestResults(CancellationToken.None).Items
            .Select(item => Convert.ToInt32(item.Values["id"], CultureInfo.InvariantCulture))
            .ToHashSet();
        foreach (var result in project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat().Where(result => visibleResultIds.Contains(result.ID)))
        {
            yield return result;
            // Details are yielded right after their result without their own check, because they
            // share the visibility of that result.
            foreach (var detail in result.Details)
                yield return detail;
        }
    }

    /// <summary>
    /// Converts the runtime parent type into the entity name stored as "parentType"; unknown kinds
    /// fall back to the parent's own Type string.
    /// </summary>
    private static string AttachmentParentEntity(IAttachmentAware parent) => parent switch
    {
        ReqFolder => "requirement_folder",
        ReqDocument => "requirement_document",
        ReqChapter => "requirement",
        TestCase => "test_case",
        TestContainer => "test_container",
        TestPlan => "test_plan",
        TestRun => "test_run",
        PlannedTestCase => "planned_test_case",
        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem => "test_result",
        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItemDetail => "test_result_detail",
        _ => parent.Type
    };

    /// <summary>
    /// The first matching arm wins, so any parent that implements ITitle uses TitleIntelligent
    /// before the result-specific arms; the last fallback is the invariant-culture ID.
    /// </summary>
    private static string AttachmentParentTitle(IAttachmentAware parent) => parent switch
    {
        ITitle titled => titled.TitleIntelligent ?? string.Empty,
        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItem result => result.TestResult?.Name ?? result.ID.ToString(CultureInfo.InvariantCulture),
        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseResultItemDetail detail => string.IsNullOrWhiteSpace(detail.Value) ? detail.ID.ToString(CultureInfo.InvariantCulture) : detail.Value,
        _ => parent.ID.ToString(CultureInfo.InvariantCulture)
    };

    /// <summary>
    /// Returns the attachment text or an empty string, and records in notes why no text was
    /// produced.
    /// </summary>
    private string ExtractContent(
        Attachment attachment,
        ProjectContentExtractor extractor,
        ISet<string> notes,
        ref int extractedFileCount,
        CancellationToken cancellationToken)
    {
        // Dynamically linked attachments give metadata only and do not count toward the extraction
        // cap.
        if (attachment.IsDynamicallyLinked)
        {
            notes.Add(AiRuntimeLocalization.DynamicAttachmentMetadataOnly);
            return string.Empty;
        }

        var file = attachment.FilePath;
        // A file with no path, or one that the path policy rejects against the project's
        // attachment base folder, is not read and does not use up a cap slot.
        if (file == null || !ProjectContentPathPolicy.IsSafeManagedFile(project.AttachmentsBaseFolderPath.FullName, file.FullName))
        {
            notes.Add(AiRuntimeLocalization.AttachmentOutsideSafeStorage);
            return string.Empty;
        }
        // Once 50 files have been extracted, the 51st eligible attachment and every later one get
        // empty content. Because notes is a set, the cap note appears once.
        if (extractedFileCount >= 50)
        {
            notes.Add(string.Format(CultureInfo.InvariantCulture, "Pro Abfrage werden höchstens {0} Anhänge live extrahiert.", 50));
            return string.Empty;
        }
        // The counter is incremented before the try, so extractions that fail still use a cap
        // slot.
        extractedFileCount++;
        try
        {
            var extraction = extractor.Extract(file, cancellationToken);
            foreach (var note in extraction.Notes) notes.Add(note);
            // Notes from the extraction are kept even when the format is unsupported and the text
            // is dropped.
            return extraction.IsSupported ? extraction.Text : string.Empty;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or InvalidDataException or System.Xml.XmlException)
        {
            AiHandledExceptionLogger.Log(logger, exception, "A project attachment could not be extracted for AI knowledge retrieval.");
            notes.Add(AiRuntimeLocalization.AttachmentExtractionFailed);
            return string.Empty;
        }
    }

    /// <summary>
    /// Produces one item per attribute value on each visible owner, linking to the owner's page
    /// rather than to the attribute.
    /// </summary>
    private ProjectKnowledgeDataSet ReadCustomAttributes(CancellationToken cancellationToken)
    {
        var items = VisibleAttributeOwners(cancellationToken)
            .SelectMany(owner => (owner.Object.Attributes ?? new SybeNix.Runtime.Code.BusinessLogic.Attributes.AttributeCollection())
                .Select(attribute => (Owner: owner, Attribute: attribute)))
            .Where(item => item.Attribute.AttributeStyleField.FieldType != AttributeStyleFieldType.Password)
            .Select(item =>
            {
                // Checked once per attribute, because the owner list can yield many values.
                cancellationToken.ThrowIfCancellationRequested();
                var attribute = item.Attribute;
                var owner = item.Owner;
                return Item("custom_attribute", attribute.ID, attribute.Name ?? string.Empty, owner.Url, new Dictionary<string, object?>
                {
                    ["id"] = attribute.ID,
                    ["name"] = attribute.Name ?? string.Empty,
                    ["value"] = attribute.Value ?? string.Empty,
                    ["fieldType"] = attribute.AttributeStyleField.FieldType.DeclaredName(),
                    ["category"] = attribute.UICategoryName ?? string.Empty,
                    ["isInherited"] = attribute.Entail,
                    ["parentType"] = owner.Entity,
                    ["parentId"] = owner.Id,
                    ["parentTitle"] = owner.Title
                });
            }).ToList();

        // The data set note tells consumers that password fields are excluded.
        return DataSet("custom_attribute", ProjectKnowledgeLocalization.CustomAttribute, items, linkBuilder.ProjectHome(), "Passwortfelder und technische Stilkonfigurationen sind ausgeschlossen.");
    }
}
