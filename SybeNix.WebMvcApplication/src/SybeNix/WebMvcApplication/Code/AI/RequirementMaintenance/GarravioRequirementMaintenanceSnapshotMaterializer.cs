/*
 * Builds a point-in-time snapshot of a requirement chapter for AI-assisted maintenance. The
 * snapshot holds the normalized title, the description and optional attribute text as keyed
 * fields, plus the visible, de-duplicated test cases chained to the chapter. The same fields and
 * links are also turned into review sources and passed with the chapter's id and modification date
 * into the object version computation. Any truncation, whether from a text limit or from more than
 * 1000 links, is folded into one flag. A stored snapshot can later be passed back to rebuild its
 * link list for the current user.
 */
using RuntimeWebMain.AI.RequirementMaintenance;
using RuntimeWebMain.AI.RequirementReview;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.Review;
using SybeNix.WebMvcApplication.Code.AI.RequirementReview;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementMaintenance;

public sealed class GarravioRequirementMaintenanceSnapshotMaterializer
{
    public RequirementMaintenanceSnapshot Create(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter chapter, string outputLanguage,
        CancellationToken cancellationToken)
    {
        // Cancellation is checked only here, before any work, and then handed on to the attribute
        // materialization.
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);
        ArgumentNullException.ThrowIfNull(chapter);
        cancellationToken.ThrowIfCancellationRequested();

        // Text limits are 1000 characters for the title and 32000 for the description HTML; the
        // truncation flags they return feed the snapshot-wide flag below.
        MaterializedReviewText title =
            GarravioAiReviewTextMaterializer.NormalizePlainText(((SybeNix.Runtime.Code.BusinessLogic.ITitle)chapter).TitleIntelligent, 1000);
        MaterializedReviewText description =
            GarravioAiReviewTextMaterializer.NormalizeHtml(chapter.DescriptionRaw, 32000);
        List<RequirementMaintenanceField> fields = new()
        {
            new RequirementMaintenanceField("title", Localized(outputLanguage, "Title", "Titel"), title.Value),
            new RequirementMaintenanceField("description", Localized(outputLanguage, "Description", "Beschreibung"), description.Value)
        };
        RequirementReviewSourceMaterialization attributes =
            MaterializeAttributes(project, chapter, outputLanguage, cancellationToken);
        // Only the first attribute source becomes a field, and only when attributes produced at
        // least one source.
        if (attributes.Sources.Count > 0)
            fields.Add(new RequirementMaintenanceField("attributes",
                attributes.Sources[0].DisplayName, attributes.Sources[0].Content));

        // Keeps chained test cases from this project that the user may view, deduplicates them by
        // ID, and sorts them by ID. Taking 1001 instead of 1000 lets the length check below detect
        // overflow without loading every link.
        RequirementMaintenanceLinkedTestCase[] linked = SybeNix.Runtime.Code.BusinessLogic.Chaining.ChainingManager
            .GetChainedItems((SybeNix.Runtime.Code.BusinessLogic.Chaining.IChainElement)chapter, true, false)
            .OfType<SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase>()
            .Where(testCase => testCase.Project?.UniqueID == project.UniqueID)
            .Where(new TestCaseTreeController(project, user).CanViewTestCase)
            .GroupBy(testCase => testCase.ID).Select(group => group.First()).OrderBy(testCase => testCase.ID)
            .Take(1001)
            .Select(testCase => new RequirementMaintenanceLinkedTestCase(testCase.ID,
                SybeNix.WebMvcApplication.Code.AI.Review.GarravioAiReviewTextMaterializer.NormalizePlainText(testCase.TitleIntelligent, 500).Value))
            .ToArray();
        // For example, 1001 fetched links set the flag, and only the first 1000 by ID are kept in
        // the snapshot.
        bool isTruncated = title.IsTruncated || description.IsTruncated || attributes.IsContextTruncated
                           || linked.Length > 1000;
        RequirementMaintenanceLinkedTestCase[] retained = linked.Take(1000).ToArray();
        // Field sources all carry the snapshot-wide truncation flag, while test case sources use
        // their title as both display name and content.
        RequirementReviewSource[] objectSources = fields.Select(field => new RequirementReviewSource
        {
            SourceId = $"requirement:{chapter.ID}:{field.Key}", DisplayName = field.DisplayName,
            SourceKind = "requirement_field", ProjectReference = project.UniqueIDAsString,
            ObjectReference = $"requirement:{chapter.ID}", Content = field.Value, IsTruncated = isTruncated
        }).Concat(retained.Select(testCase => new RequirementReviewSource
        {
            SourceId = $"test-case:{testCase.TestCaseId}", DisplayName = testCase.Title,
            SourceKind = "test_case", ProjectReference = project.UniqueIDAsString,
            ObjectReference = $"test-case:{testCase.TestCaseId}",
            Content = testCase.Title
        })).ToArray();
        // The retained links are part of objectSources, so the link set is an input to the version
        // string alongside the chapter's text.
        string version = RequirementReviewObjectVersion.Create(
            chapter.UniqueID, chapter.DateModified, title.Value, description.Value, objectSources);
        return new RequirementMaintenanceSnapshot("requirement-maintenance/v1", chapter.ID,
            $"requirement:{chapter.ID}", version, fields, retained, isTruncated, DateTime.UtcNow);
    }

    /// <summary>
    /// Re-resolves each stored link by ID against the current project, drops IDs that no longer
    /// resolve or that this user cannot view, and refreshes titles. The version, fields and
    /// truncation flag are copied unchanged by the with expression.
    /// </summary>
    public RequirementMaintenanceSnapshot KeepCurrentlyVisibleBaselineLinks(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        RequirementMaintenanceSnapshot snapshot)
    {
        TestCaseTreeController controller = new(project, user);
        RequirementMaintenanceLinkedTestCase[] linked = snapshot.LinkedTestCases.Select(item =>
        {
            var testCase = project.TestCaseManager.GetTestCaseByID(item.TestCaseId);
            return testCase is not null && controller.CanViewTestCase(testCase)
                ? new RequirementMaintenanceLinkedTestCase(testCase.ID,
                    SybeNix.WebMvcApplication.Code.AI.Review.GarravioAiReviewTextMaterializer.NormalizePlainText(testCase.TitleIntelligent, 500).Value)
                : null;
        }).Where(item => item is not null).Cast<RequirementMaintenanceLinkedTestCase>().ToArray();
        return snapshot with { LinkedTestCases = linked };
    }

    /// <summary>
    /// When attributes are disabled for the project, the result is an empty, non-truncated
    /// materialization. Otherwise only supported field types are passed, and the last flag is true
    /// when an attribute's ObjectID or case-insensitive ObjectType differs from the chapter's.
    /// </summary>
    private static RequirementReviewSourceMaterialization MaterializeAttributes(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter chapter,
        string outputLanguage, CancellationToken cancellationToken) =>
        !project.Settings.SettingsAttributeStyles.AttributesEnabled
            ? new RequirementReviewSourceMaterialization(Array.Empty<RequirementReviewSource>(), false)
            : SybeNix.WebMvcApplication.Code.AI.RequirementReview.GarravioRequirementReviewAttributeMaterializer.Materialize(
                project.UniqueIDAsString, chapter.ID,
                ((SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)chapter).CumulatedEffectiveAttributes.Where(attribute =>
                    SybeNix.WebMvcApplication.Code.AI.RequirementReview.GarravioRequirementReviewAttributeMaterializer.IsSupportedFieldType(
                        attribute.AttributeStyleField.FieldType)).Select(attribute =>
                    new SybeNix.WebMvcApplication.Code.AI.RequirementReview.RequirementReviewAttributeValue(attribute.ID, attribute.UICategoryName,
                        attribute.Name, attribute.Value, attribute.AttributeStyleField.FieldType,
                        attribute.ObjectID != chapter.ID
                        || !string.Equals(attribute.ObjectType, ((SybeNix.Runtime.Code.BusinessLogic.Attributes.IAttributeAware)chapter).Type,
                            StringComparison.OrdinalIgnoreCase)))
                    , outputLanguage, cancellationToken);

    /// <summary>
    /// Only "en", ignoring case, selects English; any other value, including null, selects German.
    /// </summary>
    private static string Localized(string outputLanguage, string english, string german) =>
        string.Equals(outputLanguage, "en", StringComparison.OrdinalIgnoreCase) ? english : german;
}
