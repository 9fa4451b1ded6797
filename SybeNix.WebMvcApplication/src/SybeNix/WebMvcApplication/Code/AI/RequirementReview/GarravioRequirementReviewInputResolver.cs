/*
 * Builds the AI review input for one requirement chapter by gathering the chapter and the material
 * linked to it, limited to what the given user may see. Resolve checks the feature switch and
 * chapter visibility, normalizes the title and HTML description, and then fills one shared source
 * list in a fixed order: the requirement itself, its supported attributes, its attachments and its
 * visible linked test cases. The list holds at most twelve sources. Each helper takes only the
 * slots still free and reports whether anything was cut. Those flags, together with the text
 * truncation flags, become the input's single context-truncated flag.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using RuntimeWebMain.AI.RequirementReview;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Review;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview;

/// <summary>
/// Holds the project and user for one resolution; every visibility check below runs as that user.
/// </summary>
public sealed class GarravioRequirementReviewInputResolver
{
    private const int MaximumTitleCharacters = 1_000;
    private const int MaximumDisplayNameCharacters = 500;
    private const int MaximumLinkedTitleCharacters = 500;
    private const int MaximumContentCharacters = 16_000;
    /// <summary>
    /// The twelve-source cap includes the primary requirement source, so attributes, attachments
    /// and linked test cases share at most eleven slots.
    /// </summary>
    private const int MaximumRequirementSources = 12;
    private readonly Project project;
    private readonly User user;

    public GarravioRequirementReviewInputResolver(Project project, User user)
    {
        this.project = project;
        this.user = user;
    }

    public RequirementReviewInput? Resolve(
        int requirementId,
        string outputLanguage,
        string? focus,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (requirementId <= 0 || !project.Settings.RequirementsEnabled)
        {
            // Deliberately convert illegal IDs and missing feature authorization into the same "unavailable" result.
            return null;
        }

        // A missing chapter and a chapter the user cannot view both yield null, so callers cannot
        // tell the two cases apart.
        ReqChapter? chapter = project.RequirementsManager.GetChapterByID(requirementId, DataCacheUsage.NoAbsolute);
        if (chapter == null || !new ReqChapterTreeController(project, user).CanViewChapter(chapter))
        {
            return null;
        }

        MaterializedReviewText title = GarravioAiReviewTextMaterializer.NormalizePlainText(
            chapter.TitleIntelligent,
            MaximumTitleCharacters);
        // A title that normalizes to empty becomes a generated label such as "Anforderung 42",
        // marked as not truncated.
        if (string.IsNullOrEmpty(title.Value))
        {
            title = new MaterializedReviewText($"Anforderung {chapter.ID}", false);
        }

        MaterializedReviewText description = GarravioAiReviewTextMaterializer.NormalizeHtml(
            chapter.DescriptionRaw,
            MaximumContentCharacters);

        List<RequirementReviewSource> sources = new List<RequirementReviewSource>(12);
        // The primary source must be added first: PrimarySourceId reads sources[0], and the
        // helpers compute their free slots from the current count.
        sources.Add(CreatePrimarySource(chapter, title, description));
        // The order of these calls decides which kinds lose slots under the cap; for example,
        // eleven attributes leave no room for attachments or test cases, and both of those calls
        // then report truncation if they had items.
        bool attributesTruncated = AddVisibleAttributes(chapter, sources, outputLanguage, cancellationToken);
        bool attachmentsTruncated = AddVisibleAttachments(chapter, sources, outputLanguage, cancellationToken);
        bool linkedCasesTruncated = AddVisibleLinkedTestCases(chapter, sources, cancellationToken);

        return new RequirementReviewInput
        {
            ProjectReference = project.UniqueIDAsString,
            RequirementReference = $"requirement:{chapter.ID}",
            ObjectVersion = RequirementReviewObjectVersion.Create(chapter.UniqueID, chapter.DateModified, title.Value, description.Value, sources),
            Title = title.Value,
            PrimarySourceId = sources[0].SourceId,
            OutputLanguage = outputLanguage,
            Focus = focus,
            IsContextTruncated = title.IsTruncated || description.IsTruncated || attributesTruncated || attachmentsTruncated || linkedCasesTruncated,
            Sources = sources,
        };
    }

    private bool AddVisibleAttributes(
        ReqChapter chapter,
        List<RequirementReviewSource> sources,
        string outputLanguage,
        CancellationToken cancellationToken)
    {
        if (!project.Settings.SettingsAttributeStyles.AttributesEnabled)
        {
            return false;
        }

        // The last constructor argument is true for attributes whose owner differs from this
        // chapter, either by ID or by a case-insensitive type mismatch.
        IAttributeAware attributeAware = chapter;
        RequirementReviewSourceMaterialization result = GarravioRequirementReviewAttributeMaterializer.Materialize(
            project.UniqueIDAsString,
            chapter.ID,
            attributeAware.CumulatedEffectiveAttributes
                .Where(attribute => GarravioRequirementReviewAttributeMaterializer.IsSupportedFieldType(attribute.AttributeStyleField.FieldType))
                .Select(attribute => new RequirementReviewAttributeValue(
                    attribute.ID,
                    attribute.UICategoryName,
                    attribute.Name,
                    attribute.Value,
                    attribute.AttributeStyleField.FieldType,
                    attribute.ObjectID != chapter.ID || !string.Equals(attribute.ObjectType, attributeAware.Type, StringComparison.OrdinalIgnoreCase))),
            outputLanguage,
            cancellationToken);

        // With only the primary source present this is 12 - 1 = 11; it never goes negative,
        // because each helper adds at most the slots that remain.
        int remaining = MaximumRequirementSources - sources.Count;
        sources.AddRange(result.Sources.Take(remaining));
        // Truncation is reported when the materializer cut content itself or returned more sources
        // than fit, for example 14 sources for 11 slots.
        return result.IsContextTruncated || result.Sources.Count > remaining;
    }

    private bool AddVisibleAttachments(
        ReqChapter chapter,
        List<RequirementReviewSource> sources,
        string outputLanguage,
        CancellationToken cancellationToken)
    {
        IAttachmentAware attachmentAware = chapter;
        // A null attachment collection is treated like an empty one, which adds no sources and
        // reports no truncation.
        AttachmentCollection attachments = attachmentAware.Attachments ?? new AttachmentCollection();
        if (attachments.Count == 0)
        {
            return false;
        }

        // Managed attachment files are looked up under the project base folder in
        // Attachments/<object type>.
        DirectoryInfo managedRoot = new DirectoryInfo(Path.Combine(project.BaseFolderPath.FullName, "Attachments", attachmentAware.Type));
        GarravioRequirementReviewAttachmentMaterializer materializer = new GarravioRequirementReviewAttachmentMaterializer(null);
        RequirementReviewSourceMaterialization result = materializer.Materialize(
            project.UniqueIDAsString,
            chapter.ID,
            attachments.Select(attachment =>
            {
                FileInfo? file = GarravioAiReviewAttachmentContentMaterializer.CreateManagedFileReference(
                    managedRoot,
                    attachment.FileName,
                    attachment.IsDynamicallyLinked);
                // Dynamically linked attachments get no managed root, only the file reference
                // built for them.
                return new RequirementReviewAttachmentValue(
                    attachment.ID,
                    attachment.UserReadableName,
                    attachment.FileName,
                    attachment.Remarks,
                    attachment.IsDynamicallyLinked,
                    file,
                    attachment.IsDynamicallyLinked ? null : managedRoot,
                    attachment.DateModified);
            }),
            outputLanguage,
            cancellationToken);

        int remaining = MaximumRequirementSources - sources.Count;
        sources.AddRange(result.Sources.Take(remaining));
        return result.IsContextTruncated || result.Sources.Count > remaining;
    }

    private bool AddVisibleLinkedTestCases(
        ReqChapter chapter,
        List<RequirementReviewSource> sources,
        CancellationToken cancellationToken)
    {
        int remaining = MaximumRequirementSources - sources.Count;
        TestCaseTreeController treeController = new TestCaseTreeController(project, user);
        // Test cases from another project or with no project are dropped, duplicates by ID keep
        // their first occurrence, and the rest are sorted by ascending ID.
        TestCase[] linkedCases = ChainingManager.GetChainedItems(chapter, true, false)
            .OfType<TestCase>()
            .Where(testCase => testCase.Project?.UniqueID == project.UniqueID)
            .Where(treeController.CanViewTestCase)
            .GroupBy(testCase => testCase.ID)
            .Select(group => group.First())
            .OrderBy(testCase => testCase.ID)
            .Take(remaining + 1)
            .ToArray();

        foreach (TestCase testCase in linkedCases.Take(remaining))
        {
            cancellationToken.ThrowIfCancellationRequested();
            MaterializedReviewText title = GarravioAiReviewTextMaterializer.NormalizePlainText(
                testCase.TitleIntelligent,
                MaximumLinkedTitleCharacters);
            // An empty title falls back to a label such as "Testfall 7"; the title is also the
            // only content sent for a test case.
            if (string.IsNullOrEmpty(title.Value))
            {
                title = new MaterializedReviewText($"Testfall {testCase.ID}", false);
            }

            sources.Add(new RequirementReviewSource
            {
                SourceId = $"test-case:{testCase.ID}",
                DisplayName = title.Value,
                SourceKind = "test_case",
                ProjectReference = project.UniqueIDAsString,
                ObjectReference = $"test-case:{testCase.ID}",
                Content = title.Value,
                IsTruncated = title.IsTruncated,
                Sensitivity = AiSensitivity.Moderate,
            });
        }

        // The Any check scans the whole list, so a truncated primary or earlier source also makes
        // this return true.
        return linkedCases.Length > remaining || sources.Any(source => source.IsTruncated);
    }

    private RequirementReviewSource CreatePrimarySource(
        ReqChapter chapter,
        MaterializedReviewText title,
        MaterializedReviewText description)
    {
        // The display name is the already normalized title cut again to 500 characters; truncation
        // at this step is not recorded in IsTruncated.
        MaterializedReviewText displayName = GarravioAiReviewTextMaterializer.NormalizePlainText(
            title.Value,
            MaximumDisplayNameCharacters);
        // An empty description is sent as the marker text "description_present=false" and not as
        // empty content.
        return new RequirementReviewSource
        {
            SourceId = $"requirement:{chapter.ID}",
            DisplayName = displayName.Value,
            SourceKind = "requirement",
            ProjectReference = project.UniqueIDAsString,
            ObjectReference = $"requirement:{chapter.ID}",
            Content = string.IsNullOrEmpty(description.Value) ? "description_present=false" : description.Value,
            IsTruncated = title.IsTruncated || description.IsTruncated,
            Sensitivity = AiSensitivity.Moderate,
        };
    }
}
