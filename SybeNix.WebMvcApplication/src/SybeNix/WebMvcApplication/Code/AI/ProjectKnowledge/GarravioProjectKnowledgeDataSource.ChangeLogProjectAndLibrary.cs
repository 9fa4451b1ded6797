/*
 * Builds the project-chat knowledge data sets for the project record, visible requirements, test
 * units, test cases, the change log and change impacts. Each Read method filters by what the
 * current user may see, turns records into items with ordinal-keyed value dictionaries, and wraps
 * them through DataSet with a link and optional notes. ReadChangeImpacts combines the test cases,
 * requirements and their relations with the stored change-intelligence document, and runs the
 * analyzer once per manifest. Role checks happen at two times: the administrator flag is fixed in
 * the constructor, while ChangeContext checks roles on each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using RuntimeWebMain.AI.ChangeIntelligence;
using RuntimeWebMain.AI.ProjectKnowledge;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

public sealed partial class GarravioProjectKnowledgeDataSource :
    IProjectKnowledgeDataSource,
    IProjectKnowledgeRelationDataSource
{
    /// <summary>
    /// Produces one item per affected test case per manifest. Data is read in a set order: the
    /// stored document first, then tests and requirements, then the relations between them.
    /// Unauthorized or invalid stored data returns early with an empty set.
    /// </summary>
    private ProjectKnowledgeDataSet ReadChangeImpacts(CancellationToken cancellationToken)
    {
        // Exactly one of Document or Unavailable is set, so Unavailable must be checked before
        // Document is used.
        var changeContext = ChangeContext(cancellationToken);
        if (changeContext.Unavailable != null)
        {
            return changeContext.Unavailable("change_impact");
        }
        var tests = ReadTestCases(cancellationToken);
        var requirements = ReadRequirements(cancellationToken);
        var relations = ReadRelation(requirements, tests, cancellationToken);
        // Builds a map from each link's TargetId to the distinct SourceIds pointing at it. The map
        // is then looked up by test case id, so targets are taken as test case ids and sources as
        // requirement ids. For example, links 7→42, 9→42 and 7→42 give {42: [7, 9]}. A non-numeric
        // id makes int.Parse throw.
        var requirementIds = relations.Links
            .GroupBy(link => int.Parse(link.TargetId, CultureInfo.InvariantCulture))
            .ToDictionary(group => group.Key, group => group.Select(link =>
                    int.Parse(link.SourceId, CultureInfo.InvariantCulture))
                .Distinct()
                .ToArray());
        // checked makes an id outside the int range throw rather than wrap. A test case with no
        // links gets an empty requirement list instead of null.
        var candidates = tests.Items.Select(item => new ProjectChangeImpactCandidate(
                checked((int)Integer(item, "id")),
                Text(item, "title"),
                item.Source.Url,
                requirementIds.GetValueOrDefault(checked((int)Integer(item, "id"))) ?? []))
            .ToArray();
        var mappings = changeContext.Document!.Mappings
            .Select(mapping => new ProjectChangeImpactMapping(
                mapping.Id,
                mapping.PathPattern,
                mapping.Component,
                mapping.RequirementIds,
                mapping.TestCaseIds))
            .ToArray();
        var items = new List<ProjectKnowledgeItem>();
        var truncated = false;
        // Manifests are walked newest first, so the item cap drops the oldest manifests' results.
        foreach (var manifest in changeContext.Document!.Manifests.OrderByDescending(item => item.ChangedUtc))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // A fresh analyzer is created for each manifest, and every call receives the same
            // mappings and candidates.
            var result = new ProjectChangeImpactAnalyzer().Analyze(new ProjectChangeImpactInput(
                new ProjectChangeImpactManifest(manifest.Id, manifest.ChangedPaths), mappings, candidates),
                cancellationToken);
            foreach (var item in result.Items)
            {
                // The cap counts items across all manifests. Once 10,000 items exist, the inner
                // loop stops, and the flag check below also ends the outer loop.
                if (items.Count >= 10000)
                {
                    truncated = true;
                    break;
                }
                // The item key joins manifest id and test case id, such as "<manifest>:42". This
                // keeps it unique when one test case is affected by several manifests; the same
                // string is stored as "id".
                items.Add(Item("change_impact", $"{manifest.Id:D}:{item.TestCaseId}", item.Title, item.Url, new Dictionary<string, object?>(StringComparer.Ordinal)
                {
                    ["id"] = $"{manifest.Id:D}:{item.TestCaseId}",
                    ["manifestId"] = manifest.Id.ToString("D"),
                    ["manifestTitle"] = manifest.Title,
                    ["changedUtc"] = manifest.ChangedUtc,
                    ["testCaseId"] = item.TestCaseId,
                    ["testCaseTitle"] = item.Title,
                    ["directMapping"] = item.Reasons.Contains(ProjectChangeImpactReason.DirectMapping),
                    ["requirementMapping"] = item.Reasons.Contains(ProjectChangeImpactReason.RequirementMapping),
                    ["components"] = string.Join("; ", item.Components),
                    ["changedPathCount"] = item.ChangedPaths.Count,
                    ["changedPaths"] = string.Join("; ", item.ChangedPaths),
                }));
            }
            if (truncated)
            {
                break;
            }
        }
        // At most one note is added here, because truncation only happens with 10,000 items, and
        // the empty note needs zero items.
        var notes = EmptyChangeNote(items.Count).Concat(truncated
            ? [ProjectChangeIntelligenceWebLocalization.Get("UiChangeIntelligenceKnowledgeTruncated_Manual")]
            : []).ToArray();
        return DataSet("change_impact", ProjectKnowledgeLocalization.ChangeImpact, items,
            _links.ChangeIntelligence(), notes);
    }

    /// <summary>
    /// Either returns the stored document, or returns a factory that builds an empty data set, for
    /// any entity name, with a note explaining why.
    /// </summary>
    private ChangeKnowledgeContext ChangeContext(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // Only administrators and testers may see change intelligence. The refusal links to the
        // project home, not to the change-intelligence page.
        if (!_user.HasRole(UserRole.Administrator, UserRole.Tester))
        {
            // The entity name is used as both the data-set key and its title.
            return new ChangeKnowledgeContext(null, entity => DataSet(entity, entity, [],
                _links.ProjectHome(), [ProjectChangeIntelligenceWebLocalization.Get("UiChangeIntelligenceKnowledgeUnauthorized_Manual")]));
        }
        // Settings are loaded from the store on every call; nothing is cached in this class.
        var stored = new SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence.ProjectChangeIntelligenceSettingsStore().Load(_project);
        if (!stored.IsValid || stored.Document == null)
        {
            return new ChangeKnowledgeContext(null, entity => DataSet(entity, entity, [],
                _links.ChangeIntelligence(), [ProjectChangeIntelligenceWebLocalization.Get("UiChangeIntelligenceStoredDataInvalid_Manual")]));
        }
        return new ChangeKnowledgeContext(stored.Document, null);
    }

    /// <summary>
    /// Returns a one-element note array when nothing was found, and an empty array otherwise, so
    /// callers can concatenate it directly.
    /// </summary>
    private static string[] EmptyChangeNote(int count)
    {
        return count == 0
            ? [ProjectChangeIntelligenceWebLocalization.Get("UiChangeIntelligenceKnowledgeEmpty_Manual")]
            : [];
    }

    private ProjectKnowledgeDataSet ReadChangeLog(CancellationToken cancellationToken)
    {
        // isAdministrator is computed once in the constructor, so a role change after construction
        // is not seen here.
        if (!isAdministrator)
        {
            return DataSet("change_log", ProjectKnowledgeLocalization.ChangeLog, [],
                _links.ProjectHome(), ["Der Änderungsverlauf steht im Projektchat ausschließlich Administratoren zur Verfügung."]);
        }
        // Takes the 5,000 rows with the highest ID and reads only metadata columns. The cache
        // entry is tied to the ChangeLog table. The 5,000 in the note below must match this TOP
        // value.
        var table = _project.DataQuerier.ExecuteTable("""
            SELECT TOP 5000
                   [ID], [DateOfOperation], [UserSamName], [OperationType], [TableName], [TableID]
            FROM [ChangeLog]
            ORDER BY [ID] DESC
            """, _project.DataQuerier.CreateParameterCollection(),
            new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation(["ChangeLog"]));
        // A null table yields an empty list. The Select is lazy, so the per-row cancellation check
        // runs while ToList materializes it.
        var items = table?.Rows.Cast<DataRow>().Select(row =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            var id = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(row["ID"]);
            var date = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldDateTime(row["DateOfOperation"]);
            var user = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldString(row["UserSamName"]);
            var operation = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldString(row["OperationType"]);
            var objectType = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldString(row["TableName"]);
            var objectId = Ralvenor.VoyagerLibrary.Core.Data.DBHelper.ReadFieldInteger(row["TableID"]);
            // The title reads as operation, table name and row id, for example "Update TestCase
            // #42", with the id formatted invariantly.
            return Item("change_log", id, $"{operation} {objectType} #{objectId.ToString(CultureInfo.InvariantCulture)}",
                _links.ProjectHome(), new Dictionary<string, object?>(StringComparer.Ordinal)
                {
                    ["id"] = id,
                    ["changedUtc"] = date == DateTime.MinValue ? null : date.ToUniversalTime(),
                    ["changedBy"] = user,
                    ["operation"] = operation,
                    ["objectType"] = objectType,
                    ["objectId"] = objectId,
                });
        }).ToList() ?? [];
        return DataSet("change_log", ProjectKnowledgeLocalization.ChangeLog, items, _links.ProjectHome(),
            ["Aus Sicherheits- und Lastgründen werden höchstens " + 5000.ToString(CultureInfo.InvariantCulture) + " Metadatensätze berücksichtigt. Alte/neue Rohwerte und Umgebungsdetails sind ausgeschlossen."]);
    }

    public GarravioProjectKnowledgeDataSource(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        IProjectAiChatLinkBuilder links,
        ILogger<GarravioProjectKnowledgeDataSource>? logger = null)
    {
        _project = project;
        _user = user;
        _links = links;
        vpu = logger;
        // The readings written with the longer field names read the same values.
        this.project = project;
        this.user = user;
        linkBuilder = links;
        this.logger = logger;
        // Uses UserManager.UserHasRole, while ChangeContext calls _user.HasRole directly on each
        // request.
        isAdministrator = SybeNix.Runtime.Code.BusinessLogic.UserManagement.UserManager.UserHasRole(_user, UserRole.Administrator);
    }

    /// <summary>
    /// Always returns a single item describing the project and its feature switches, with no notes.
    /// </summary>
    private ProjectKnowledgeDataSet ReadProject()
    {
        var item = Item("project", _project.UniqueIDAsString, _project.TitleIntelligent, _links.ProjectHome(),
            new Dictionary<string, object?>(StringComparer.Ordinal)
            {
                ["id"] = _project.UniqueIDAsString,
                ["name"] = _project.TitleIntelligent,
                ["description"] = _project.Settings.PlainTextDescription ?? string.Empty,
                ["requirementsEnabled"] = _project.Settings.RequirementsEnabled,
                ["reviewsEnabled"] = _project.Settings.ReviewSettings.EnableReview,
                ["testContainersEnabled"] = _project.Settings.TestContainersEnabled,
            });
        return DataSet("project", "Projekt", [item], _links.ProjectHome(), null);
    }

    private ProjectKnowledgeDataSet ReadRequirements(CancellationToken cancellationToken)
    {
        // When requirements are disabled, the data set is still returned under the same key, but
        // with no items and an explanatory note.
        if (!_project.Settings.RequirementsEnabled)
        {
            return DataSet("requirement", ProjectKnowledgeLocalization.VisibleRequirements, [],
                _links.Requirements(), ["Der Anforderungsbereich ist in diesem Projekt nicht aktiviert."]);
        }
        var filter = new SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqChapterTreeController(_project, _user);
        // Walks every chapter flattened across depths. Only chapters the tree controller lets this
        // user view are kept, and ToList runs the cancellation check per chapter.
        var items = _project.RequirementsManager.GetAllReqChaptersDeepFlat()
            .Where(filter.CanViewChapter)
            .Select(chapter =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return Item("requirement", chapter.ID, chapter.TitleIntelligent ?? string.Empty, _links.Requirement(chapter.ID),
                    new Dictionary<string, object?>(StringComparer.Ordinal)
                    {
                        ["id"] = chapter.ID,
                        ["title"] = chapter.TitleIntelligent ?? string.Empty,
                        ["visualPath"] = chapter.VisualPath ?? string.Empty,
                        ["description"] = chapter.DescriptionRaw ?? string.Empty,
                        ["documentId"] = chapter.DocumentID,
                    });
            }).ToList();
        return DataSet("requirement", ProjectKnowledgeLocalization.VisibleRequirements, items, _links.Requirements(), null);
    }

    private ProjectKnowledgeDataSet ReadTestUnits(CancellationToken cancellationToken)
    {
        // Visibility comes from the test-unit tree controller built for this project and user.
        // Archived units are kept and flagged through isArchive.
        var filter = new SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers.TestUnitTreeController(_project, _user);
        var items = _project.TestUnitManager.GetAllTestUnits()
            .Where(filter.CanViewTestUnit)
            .Select(unit =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return Item("test_unit", unit.ID, unit.TitleIntelligent ?? string.Empty, _links.TestUnit(unit.ID),
                    new Dictionary<string, object?>(StringComparer.Ordinal)
                    {
                        ["id"] = unit.ID,
                        ["isArchive"] = unit.IsArchive,
                        ["title"] = unit.TitleIntelligent ?? string.Empty,
                        ["visualPath"] = unit.VisualPath ?? string.Empty,
                        ["description"] = unit.DescriptionRaw ?? string.Empty,
                    });
            }).ToList();
        return DataSet("test_unit", "Testeinheiten", items, _links.TestLibrary(), null);
    }

    /// <summary>
    /// With includeContent false, visibility comes from the predicate returned by
    /// CaptureVisibilityCheck, and the description, prerequisite, step and result texts are left
    /// out.
    /// </summary>
    private ProjectKnowledgeDataSet ReadTestCases(CancellationToken cancellationToken, bool includeContent = true)
    {
        var filter = new SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers.TestCaseTreeController(_project, _user);
        var items = new List<ProjectKnowledgeItem>();
        var cases = _project.TestCaseManager.GetAllTestCasesDeepFlat();
        // Visibility is chosen per call by includeContent: true filters each case with
        // CanViewTestCase, false with the predicate returned by CaptureVisibilityCheck.
        var visible = includeContent ? cases.Where(filter.CanViewTestCase) : cases.Where(filter.CaptureVisibilityCheck());
        foreach (var testCase in visible)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var title = testCase.TitleIntelligent ?? string.Empty;
            var values = new Dictionary<string, object?>(StringComparer.Ordinal)
            {
                ["id"] = testCase.ID,
                ["title"] = title,
                ["testUnitId"] = testCase.TestUnitID,
                ["isQuick"] = testCase.IsQuick,
                ["estimatedDurationSeconds"] = testCase.EstimatedDuration.TotalSeconds,
            };
            if (includeContent)
            {
                // A case without a primary variant gets empty strings for prerequisites, steps and
                // expected results, so these keys are always present when content is included.
                var variant = testCase.PrimaryVariant;
                values["visualPath"] = testCase.VisualPath ?? string.Empty;
                values["description"] = testCase.DescriptionRaw ?? string.Empty;
                values["prerequisites"] = variant?.EffectivePrerequisitesDescriptionRaw ?? string.Empty;
                values["testSteps"] = variant?.EffectiveTestStepsDescriptionRaw ?? string.Empty;
                values["expectedResults"] = variant?.EffectiveExpectedResultsDescriptionRaw ?? string.Empty;
            }
            items.Add(Item("test_case", testCase.ID, title, _links.TestCase(testCase.ID), values));
        }
        return DataSet("test_case", ProjectKnowledgeLocalization.VisibleLibraryTestCases, items, _links.TestLibrary(), null);
    }
}
