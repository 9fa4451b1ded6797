/*
 * Builds permission-filtered knowledge data sets for requirement folders, requirement documents,
 * test containers and test environments, plus one combined project-wide search set. Each reader
 * creates a tree controller for the current project and user and keeps only the entities that
 * controller lets that user see. It maps each entity to an item with a link and a flat value
 * dictionary, then wraps the items with DataSet. The project search calls Read for each name in
 * ProjectSearchEntities and flattens every item into searchable text under a shared item cap.
 * Cancellation is checked once per element.
 */
namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

using System.Globalization;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;

public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
{
    /// <summary>
    /// This is an iterator, so the permission filtering and cancellation checks run only as the
    /// caller enumerates it. Chapters appear only when requirements are enabled; test cases are
    /// always yielded.
    /// </summary>
    private IEnumerable<ReviewOwner> VisibleReviewOwners(CancellationToken cancellationToken)
    {
        if (_project.Settings.RequirementsEnabled)
        {
            ReqChapterTreeController rc = new(_project, _user);
            foreach (ReqChapter chapter in _project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(rc.CanViewChapter))
            {
                cancellationToken.ThrowIfCancellationRequested();
                yield return new(chapter, "requirement", chapter.TitleIntelligent ?? string.Empty,
                    _links.Requirement(chapter.ID));
            }
        }

        TestCaseTreeController tc = new(_project, _user);
        foreach (TestCase tcase in _project.TestCaseManager.GetAllTestCasesDeepFlat().Where(tc.CanViewTestCase))
        {
            cancellationToken.ThrowIfCancellationRequested();
            yield return new(tcase, "test_case", tcase.TitleIntelligent ?? string.Empty, _links.TestCase(tcase.ID));
        }
    }

    /// <summary>
    /// Entities are read in the order of ProjectSearchEntities, so earlier entities use up the
    /// shared item budget first.
    /// </summary>
    private ProjectKnowledgeDataSet ReadProjectSearchResults(CancellationToken cancellationToken)
    {
        List<ProjectKnowledgeItem> items = new();
        List<string> notes = new();
        foreach (string entity in ProjectSearchEntities)
        {
            cancellationToken.ThrowIfCancellationRequested();
            ProjectKnowledgeDataSet data = Read(entity, cancellationToken);
            // Notes are kept before the budget check, so the entity that finds the budget
            // exhausted is still read and its notes are kept.
            notes.AddRange(data.Notes ?? Array.Empty<string>());
            // Each entity gets at most the smaller of 5000 and the budget left. With a cap of
            // 10000 and 7000 items already collected, remaining is 3000, so at most 3000 items are
            // taken.
            int remaining = Math.Max(0, MaximumProjectSearchItems - items.Count);
            if (remaining == 0) break;
            List<ProjectKnowledgeItem> output = data.Items.Take(Math.Min(5000, remaining))
                .Select(item => CreateProjectSearchItem(entity, item)).ToList();
            items.AddRange(output);
            // Adds a note only when the entity returned more items than were kept.
            if (data.Items.Count > output.Count)
                notes.Add($"Der Datenraum „{data.DisplayName}“ wurde für die projektweite Suche auf " +
                    $"{output.Count.ToString(CultureInfo.InvariantCulture)} Einträge begrenzt.");
        }

        // Items never exceed the cap, so this fires exactly when the cap is reached, even if
        // nothing was dropped.
        if (items.Count >= MaximumProjectSearchItems)
            notes.Add("Die projektweite Suche berücksichtigt höchstens " +
                MaximumProjectSearchItems.ToString(CultureInfo.InvariantCulture) + " sichtbare Einträge.");

        return DataSet("project_search_result", ProjectKnowledgeLocalization.ProjectSearchResult, items,
            _links.ProjectHome(), notes.Distinct(StringComparer.Ordinal).ToArray());
    }

    /// <summary>
    /// Replaces the item's own values with a fixed five-key shape and keeps the original Source for
    /// linking.
    /// </summary>
    private static ProjectKnowledgeItem CreateProjectSearchItem(string entity, ProjectKnowledgeItem item)
    {
        // Null values are skipped, and every pair becomes "key: value" in invariant culture. For
        // example, {id: 7, title: "A"} gives "id: 7 · title: A".
        string searchText = string.Join(" · ",
            item.Values.Where(pair => pair.Value != null)
                .Select(pair => pair.Key + ": " + Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
        // Caps the search text at 120000 characters.
        if (searchText.Length > 120000) searchText = searchText[..120000];
        // Longer text is cut and " …" is appended, so the summary can be two characters longer
        // than MaximumSearchSummaryCharacters.
        string summary = searchText.Length <= MaximumSearchSummaryCharacters
            ? searchText : searchText[..MaximumSearchSummaryCharacters] + " …";
        return new(new Dictionary<string, object?>
        {
            ["id"] = item.Source.SourceId,
            ["entity"] = entity,
            ["title"] = item.Source.DisplayName,
            ["summary"] = summary,
            ["searchText"] = searchText
        }, item.Source);
    }

    private ProjectKnowledgeDataSet ReadRequirementFolders(CancellationToken cancellationToken)
    {
        // Returns an empty set with an explanatory note instead of reading folders.
        if (!_project.Settings.RequirementsEnabled)
            return RequirementsDisabled("requirement_folder");
        ReqFolderTreeController controller = new(_project, _user);
        List<ProjectKnowledgeItem> items = _project.RequirementsManager.GetAllReqFolders()
            .Where(controller.CanViewFolder).Select(folder =>
        {
            // This runs inside the Select lambda, so the check happens once per visible folder
            // while ToList materialises the query.
            cancellationToken.ThrowIfCancellationRequested();
            return Item("requirement_folder", folder.ID, folder.TitleIntelligent ?? string.Empty,
                _links.RequirementFolder(folder.ID), new Dictionary<string, object?>
            {
                ["id"] = folder.ID,
                ["title"] = folder.TitleIntelligent ?? string.Empty,
                ["visualPath"] = folder.FullVisualPath ?? string.Empty,
                ["description"] = folder.DescriptionRaw ?? string.Empty,
                ["parentFolderId"] = folder.ParentFolder?.ID ?? 0
            });
        }).ToList();
        return DataSet("requirement_folder", ProjectKnowledgeLocalization.RequirementFolder, items,
            _links.Requirements());
    }

    private ProjectKnowledgeDataSet ReadRequirementDocuments(CancellationToken cancellationToken)
    {
        if (!_project.Settings.RequirementsEnabled)
            return RequirementsDisabled("requirement_document");
        ReqDocumentTreeController controller = new(_project, _user);
        List<ProjectKnowledgeItem> items = _project.RequirementsManager.GetAllReqDocuments().Where(controller.CanViewDocument)
            .Select(document =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Item("requirement_document", document.ID, document.TitleIntelligent ?? string.Empty,
                _links.RequirementDocument(document.ID), new Dictionary<string, object?>
            {
                ["id"] = document.ID,
                ["title"] = document.TitleIntelligent ?? string.Empty,
                ["visualPath"] = document.VisualPath ?? string.Empty,
                ["description"] = document.DescriptionRaw ?? string.Empty,
                ["folderId"] = document.Folder?.ID ?? 0
            });
        }).ToList();
        return DataSet("requirement_document", ProjectKnowledgeLocalization.RequirementDocument, items,
            _links.Requirements());
    }

    private ProjectKnowledgeDataSet ReadTestContainers(CancellationToken cancellationToken)
    {
        // There is no requirements-enabled check here. Administrators bypass the per-container
        // view check.
        TestContainerTreeController controller = new(_project, _user);
        List<ProjectKnowledgeItem> items = _project.TestContainerManager.GetAllTestContainersDeepFlat()
            .Where(container => isAdministrator || controller.CanViewTestContainer(container)).Select(container =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Item("test_container", container.ID, container.TitleIntelligent ?? string.Empty,
                _links.TestPlansAndRuns(), new Dictionary<string, object?>
            {
                ["id"] = container.ID,
                ["title"] = container.TitleIntelligent ?? string.Empty,
                ["visualPath"] = container.FullVisualPath ?? string.Empty,
                ["description"] = container.DescriptionRaw ?? string.Empty,
                ["parentContainerId"] = container.ParentID,
                ["isActive"] = container.IsActive,
                ["isArchive"] = container.IsArchive,
                ["isPackage"] = container.IsPackage
            });
        }).ToList();
        return DataSet("test_container", ProjectKnowledgeLocalization.TestContainer, items,
            _links.TestPlansAndRuns());
    }

    private ProjectKnowledgeDataSet ReadTestEnvironments(CancellationToken cancellationToken)
    {
        TestPlanTreeController controller = new(_project, _user);
        List<ProjectKnowledgeItem> items = _project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat()
            .Where(environment => environment.TestPlan is not null &&
                (isAdministrator || controller.CanViewTestPlan(environment.TestPlan))).Select(environment =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Item("test_environment", environment.ID, environment.TitleIntelligent ?? string.Empty,
                _links.TestPlan(environment.TestPlan!.ID), new Dictionary<string, object?>
            {
                ["id"] = environment.ID,
                ["title"] = environment.TitleIntelligent ?? string.Empty,
                ["visualPath"] = environment.FullVisualPath ?? string.Empty,
                ["description"] = environment.DescriptionRaw ?? string.Empty,
                ["testPlanId"] = environment.TestPlan.ID
            });
        }).ToList();
        return DataSet("test_environment", ProjectKnowledgeLocalization.TestEnvironment, items,
            _links.TestPlansAndRuns());
    }

    /// <summary>
    /// Uses the entity name as both key and display name, with no items and a single German note
    /// saying requirements are disabled.
    /// </summary>
    private ProjectKnowledgeDataSet RequirementsDisabled(string entity)
        => DataSet(entity, entity, Array.Empty<ProjectKnowledgeItem>(), _links.Requirements(),
            ["Der Anforderungsbereich ist in diesem Projekt nicht aktiviert."]);
}
