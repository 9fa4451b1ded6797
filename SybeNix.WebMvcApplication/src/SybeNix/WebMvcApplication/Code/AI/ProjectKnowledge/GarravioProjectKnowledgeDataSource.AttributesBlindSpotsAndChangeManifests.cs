/*
 * Collects the project objects that carry attributes and that the current user may view. It also
 * builds the knowledge data sets for blind-spot signals, change manifests and change mappings.
 * VisibleAttributeOwners walks the project, then the requirement tree when requirements are
 * enabled, then test units, test cases and variants, each filtered by its tree controller's view
 * check. It ends with execution entities, which are read back through Read and resolved by ID.
 * ReadBlindSpotSignals runs the blind-spot analyzer over each release risk projection, and both
 * change readers share ChangeContext, returning its Unavailable result when that is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using RuntimeWebMain.AI.BlindSpots;
using RuntimeWebMain.AI.ChangeIntelligence;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge
{
    public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
    {
        /// <summary>
        /// This is a lazy iterator, so nothing is queried until a caller enumerates it, and
        /// cancellation is raised during that enumeration. The order is fixed: the project, then
        /// requirement folders, documents and chapters, then test units, cases and variants, then
        /// execution entities.
        /// </summary>
        private IEnumerable<AttributeOwner> VisibleAttributeOwners(CancellationToken cancellationToken)
        {
            // The project itself is yielded first on every enumeration, whatever the project
            // settings are.
            yield return Owner(_project, "project", _project.ID, _project.TitleIntelligent, _links.ProjectHome());

            // When requirements are disabled, no folder, document or chapter owners are produced
            // at all.
            if (_project.Settings.RequirementsEnabled)
            {
                ReqFolderTreeController folderController = new ReqFolderTreeController(_project, _user);
                foreach (ReqFolder folder in _project.RequirementsManager.GetAllReqFolders().Where(folderController.CanViewFolder))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    yield return Owner(folder, "requirement_folder", folder.ID, folder.TitleIntelligent, _links.RequirementFolder(folder.ID));
                }

                ReqDocumentTreeController documentController = new ReqDocumentTreeController(_project, _user);
                foreach (ReqDocument document in _project.RequirementsManager.GetAllReqDocuments().Where(documentController.CanViewDocument))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    yield return Owner(document, "requirement_document", document.ID, document.TitleIntelligent, _links.RequirementDocument(document.ID));
                }

                ReqChapterTreeController chapterController = new ReqChapterTreeController(_project, _user);
                // The deep-flat list includes nested chapters, and each chapter is exposed under
                // the entity name "requirement".
                foreach (ReqChapter chapter in _project.RequirementsManager.GetAllReqChaptersDeepFlat().Where(chapterController.CanViewChapter))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    yield return Owner(chapter, "requirement", chapter.ID, chapter.TitleIntelligent, _links.Requirement(chapter.ID));
                }
            }

            TestUnitTreeController unitController = new(_project, _user);
            foreach (TestUnit unit in _project.TestUnitManager.GetAllTestUnits().Where(unitController.CanViewTestUnit))
                yield return Owner(unit, "test_unit", unit.ID, unit.TitleIntelligent, _links.TestUnit(unit.ID));

            TestCaseTreeController caseController = new TestCaseTreeController(_project, _user);
            foreach (TestCase testCase in _project.TestCaseManager.GetAllTestCasesDeepFlat().Where(caseController.CanViewTestCase))
                yield return Owner(testCase, "test_case", testCase.ID, testCase.TitleIntelligent, _links.TestCase(testCase.ID));
            // Variants without a parent test case are dropped before the view check, because both
            // that check and the link need the parent. A visible variant links to its parent test
            // case's page.
            foreach (TestCaseVariant variant in _project.TestCaseManager.GetAllTestCaseVariants()
                .Where(variant => variant.TestCase != null && caseController.CanViewTestCase(variant.TestCase)))
                yield return Owner(variant, "test_case_variant", variant.ID, variant.TitleIntelligent, _links.TestCase(variant.TestCase.ID));

            // Execution owners come last and carry the titles and URLs that Read already built for
            // them.
            foreach (AttributeOwner execution in VisibleExecutionAttributeOwners(cancellationToken))
                yield return execution;
        }

        /// <summary>
        /// This reuses Read for each execution entity, so only items that Read returns can become
        /// owners. An item is dropped without error when its "id" value does not parse as an
        /// integer or when ResolveAttributeAware finds no object for it.
        /// </summary>
        private IEnumerable<AttributeOwner> VisibleExecutionAttributeOwners(CancellationToken cancellationToken)
        {
            foreach (string entity in new[]
            {
                "test_container", "test_plan", "test_environment", "test_run",
                "planned_test_case", "planned_test_case_variant",
                "test_result", "test_result_detail"
            })
            {
                ProjectKnowledgeDataSet data = Read(entity, cancellationToken);
                foreach (ProjectKnowledgeItem item in data.Items)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The value is first turned into invariant text, so a stored int or numeric
                    // string both parse. For example, 42 or "42" gives 42, while a null value
                    // becomes empty text, fails to parse and is skipped.
                    if (!int.TryParse(
                        Convert.ToString(item.Values["id"], CultureInfo.InvariantCulture),
                        NumberStyles.Integer,
                        CultureInfo.InvariantCulture,
                        out int id))
                    {
                        continue;
                    }

                    IAttributeAware aware = ResolveAttributeAware(entity, id);
                    if (aware != null)
                    {
                        // Title and URL come from the knowledge item's source, not from the
                        // resolved object.
                        yield return new AttributeOwner(
                            aware,
                            entity,
                            id,
                            item.Source.DisplayName,
                            item.Source.Url);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each execution entity name to the matching manager lookup. An unrecognised name
        /// returns null, which the caller treats the same as an object that was not found.
        /// </summary>
        private IAttributeAware ResolveAttributeAware(string entity, int id)
        {
            return entity switch
            {
                "test_container" => _project.TestContainerManager.GetTestContainerByID(id),
                "test_plan" => _project.TestPlanManager.GetTestPlanByID(id),
                "test_environment" => _project.TestEnvironmentManager.GetTestEnvironmentByID(id),
                "test_run" => _project.TestRunManager.GetTestRunByID(id),
                "planned_test_case" => _project.TestRunManager.GetPlannedTestCaseByID(id),
                "planned_test_case_variant" => _project.TestRunManager.GetPlannedTestCaseVariantByID(id),
                "test_result" => _project.TestRunManager.GetPlannedTestCaseResultItemByID(id),
                "test_result_detail" => _project.TestRunManager.GetPlannedTestCaseResultItemDetailByID(id),
                _ => null
            };
        }

        /// <summary>
        /// Convert.ToInt32 accepts int or long IDs, but a null ID becomes 0 and a value outside the
        /// int range throws OverflowException. A null title is stored as an empty string.
        /// </summary>
        private static AttributeOwner Owner(IAttributeAware aware, string entity, object id, string title, string url)
        {
            return new AttributeOwner(aware, entity, Convert.ToInt32(id, CultureInfo.InvariantCulture), title ?? string.Empty, url);
        }

        /// <summary>
        /// Analyses each release risk projection for blind spots and turns every signal into
        /// knowledge items.
        /// </summary>
        private ProjectKnowledgeDataSet ReadBlindSpotSignals(CancellationToken cancellationToken)
        {
            ReleaseRiskProjectionSet contexts = CreateReleaseRiskProjections(cancellationToken);
            // When the stored document is invalid or has no data, an empty set is returned. It
            // carries only the permission-scope note and links to the release contexts page.
            if (!contexts.StoredDocumentIsValid || contexts.Data == null)
            {
                return DataSet(
                    "blind_spot_signal",
                    ProjectKnowledgeLocalization.BlindSpotSignals,
                    Array.Empty<ProjectKnowledgeItem>(),
                    _links.ReleaseContexts(),
                    [ProjectBlindSpotLocalization.NotePermissionScope]);
            }

            // One lookup keyed by entity and ID is built from all four data collections and passed
            // to every CreateBlindSpotItems call, so signals can reference any of them.
            IReadOnlyDictionary<(string Entity, long ID), ProjectKnowledgeSource> sources = BuildRiskSources(new[]
            {
                contexts.Data.RequirementData,
                contexts.Data.TestCaseData,
                contexts.Data.HistoryData,
                contexts.Data.ResultData
            });
            // A single analyzer instance is shared by all projections.
            ProjectBlindSpotAnalyzer analyzer = new();
            ProjectKnowledgeItem[] items = contexts.Projections.SelectMany(projection =>
            {
                // The flag tells the analyzer whether this projection belongs to an explicit
                // release context.
                ProjectBlindSpotResult result = analyzer.Analyze(
                    new ProjectBlindSpotInput(
                        projection.Input,
                        projection.Context != null),
                    cancellationToken: cancellationToken);
                // SelectMany lets one signal yield zero or more items, and all of them are
                // flattened into a single array.
                return result.Signals.SelectMany(signal => CreateBlindSpotItems(
                    projection,
                    result.DefinitionVersion,
                    signal,
                    sources));
            }).ToArray();

            return DataSet(
                "blind_spot_signal",
                ProjectKnowledgeLocalization.BlindSpotSignals,
                items,
                contexts.HasExplicitContexts ? _links.ReleaseContexts() : _links.ProjectHome(),
                [
                    ProjectBlindSpotLocalization.NoteDistinctStates,
                    ProjectBlindSpotLocalization.NotePermissionScope,
                    ProjectBlindSpotLocalization.NoteVersionedThresholds,
                    ProjectBlindSpotLocalization.NoteNoScore
                ]);
        }

        private ProjectKnowledgeDataSet ReadChangeManifests(CancellationToken cancellationToken)
        {
            // ChangeContext is shared with ReadChangeMappings. When its Unavailable factory is
            // set, it builds the whole result for the requested entity name.
            ChangeKnowledgeContext context = ChangeContext(cancellationToken);
            if (context.Unavailable != null)
            {
                return context.Unavailable("change_manifest");
            }

            ProjectPathPatternMatcher matcher = new();
            ProjectKnowledgeItem[] items = context.Document.Manifests.Select(manifest =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                // A changed path counts once if at least one mapping pattern matches it. For
                // example, with three changed paths of which two match some pattern, mapped is 2
                // and unmapped is 1. All mappings in the document are used here, not only those
                // the user can see.
                int mappedPathCount = manifest.ChangedPaths.Count(path => context.Document.Mappings.Any(mapping =>
                    matcher.IsMatch(mapping.PathPattern, path)));
                return Item(
                    "change_manifest",
                    manifest.Id,
                    manifest.Title,
                    _links.ChangeIntelligence(),
                    new Dictionary<string, object>
                    {
                        ["id"] = manifest.Id.ToString("D"),
                        ["title"] = manifest.Title,
                        ["sourceSystem"] = manifest.SourceSystem,
                        ["externalId"] = manifest.ExternalId,
                        ["buildReference"] = manifest.BuildReference,
                        ["branch"] = manifest.Branch,
                        ["commitSha"] = manifest.CommitSha,
                        ["changedUtc"] = manifest.ChangedUtc,
                        ["statusCode"] = manifest.Status.ToString(),
                        ["changedPathCount"] = manifest.ChangedPaths.Count,
                        ["mappedPathCount"] = mappedPathCount,
                        ["unmappedPathCount"] = manifest.ChangedPaths.Count - mappedPathCount,
                        ["changedPaths"] = string.Join("; ", manifest.ChangedPaths)
                    });
            }).ToArray();

            // The note depends on the item count, so an empty manifest list can carry an
            // explanation.
            return DataSet("change_manifest", ProjectKnowledgeLocalization.ChangeManifest, items, _links.ChangeIntelligence(), EmptyChangeNote(items.Length));
        }

        /// <summary>
        /// Lists change mappings, but only those linked to at least one requirement or test case
        /// the user can see, and it reports only the visible links.
        /// </summary>
        private ProjectKnowledgeDataSet ReadChangeMappings(CancellationToken cancellationToken)
        {
            ChangeKnowledgeContext context = ChangeContext(cancellationToken);
            if (context.Unavailable != null)
            {
                return context.Unavailable("change_mapping");
            }

            // Visibility comes from the same readers that build the requirement and test case data
            // sets, so both views stay consistent.
            IReadOnlyDictionary<int, string> requirements = VisibleTitles(ReadRequirements(cancellationToken));
            IReadOnlyDictionary<int, string> testCases = VisibleTitles(ReadTestCases(cancellationToken, true));
            ProjectKnowledgeItem[] items = context.Document.Mappings.Select(mapping =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                IReadOnlyList<KeyValuePair<int, string>> visibleRequirements = Visible(mapping.RequirementIds, requirements);
                IReadOnlyList<KeyValuePair<int, string>> visibleTestCases = Visible(mapping.TestCaseIds, testCases);
                // A mapping that links to requirements 5 and 6, of which only 6 is visible, is
                // kept with a count of 1. A mapping with no visible links returns null and is
                // removed by the filter that follows.
                if (visibleRequirements.Count + visibleTestCases.Count == 0)
                {
                    return null;
                }

                return Item(
                    "change_mapping",
                    mapping.Id,
                    mapping.Title,
                    _links.ChangeIntelligence(),
                    new Dictionary<string, object>
                    {
                        ["id"] = mapping.Id.ToString("D"),
                        ["title"] = mapping.Title,
                        ["pathPattern"] = mapping.PathPattern,
                        ["component"] = mapping.Component,
                        ["visibleRequirementCount"] = visibleRequirements.Count,
                        ["visibleRequirements"] = Titles(visibleRequirements),
                        ["visibleTestCaseCount"] = visibleTestCases.Count,
                        ["visibleTestCases"] = Titles(visibleTestCases)
                    });
            }).Where(item => item != null).ToArray();

            // The same empty-count note is used as for manifests, based on the count left after
            // filtering.
            return DataSet("change_mapping", ProjectKnowledgeLocalization.ChangeMapping, items, _links.ChangeIntelligence(), EmptyChangeNote(items.Length));
        }
    }
}
