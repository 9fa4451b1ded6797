/*
 * Resolves the links between two knowledge data sets of the current project and builds the
 * release-context data set. ReadRelation first checks that both sets reference _project and that
 * the entity pair is registered. It then either follows requirement chapters to their chained test
 * cases or matches foreign-key fields in item value dictionaries, and removes duplicate pairs.
 * ReadReleaseContexts resolves contexts for the project and user and keeps only the test plans,
 * runs and requirements that the project's own reads return, adding counts, joined titles and a
 * data-quality flag. Item ids are handled as invariant-culture strings and compared
 * case-insensitively.
 */
using RuntimeWebMain.AI.ProjectKnowledge;
using System.Data.Common;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge
{
    public sealed partial class GarravioProjectKnowledgeDataSource : IProjectKnowledgeDataSource, IProjectKnowledgeRelationDataSource
    {
        /// <summary>
        /// Relation endpoints must carry this project's id as their reference. _user is passed only
        /// to the release-context resolver, and _links supplies the link attached to
        /// release-context items and data sets.
        /// </summary>
        private readonly SybeNix.Runtime.Code.BusinessLogic.Projects.Project _project;
        private readonly SybeNix.Runtime.Code.BusinessLogic.UserManagement.User _user;
        private readonly SybeNix.WebMvcApplication.Code.AI.ProjectChat.IProjectAiChatLinkBuilder _links;

        /// <summary>
        /// Returns links oriented from sourceDataSet to targetDataSet, and only links whose ids
        /// occur in the items already present in the two sets. Null arguments, foreign-project sets
        /// and unregistered entity pairs throw before any link is read.
        /// </summary>
        public ProjectKnowledgeRelationDataSet ReadRelation(ProjectKnowledgeDataSet sourceDataSet, ProjectKnowledgeDataSet targetDataSet, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(sourceDataSet);
            ArgumentNullException.ThrowIfNull(targetDataSet);
            // Ordinal comparison, so a reference that differs only in letter case counts as
            // another project.
            if (!string.Equals(sourceDataSet.ProjectReference, _project.UniqueIDAsString, StringComparison.Ordinal) ||
                !string.Equals(targetDataSet.ProjectReference, _project.UniqueIDAsString, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("Relationsendpunkte gehören nicht zum aktuellen Projekt.");
            }

            // This registration check runs before dispatch, so only registered pairs reach
            // ResolveForeignKey, which throws on its own for any pair it does not list.
            if (!GarravioProjectKnowledgeCapabilities.SupportsRelationship(sourceDataSet.Entity, targetDataSet.Entity))
            {
                throw new InvalidOperationException($"Die Relation „{sourceDataSet.Entity}“ nach „{targetDataSet.Entity}“ ist nicht registriert.");
            }

            // The requirement/test-case pair in either direction has no foreign-key field and is
            // read through chaining. Every other pair goes through the foreign-key table.
            IReadOnlyList<ProjectKnowledgeRelationLink> links = IsRequirementTestCaseRelation(sourceDataSet.Entity, targetDataSet.Entity)
                ? ReadRequirementTestCaseLinks(sourceDataSet, targetDataSet, cancellationToken)
                : ReadForeignKeyLinks(sourceDataSet, targetDataSet, cancellationToken);

            // The key joins the two ids with a backslash-zero separator, so ("1","23") gives
            // "1\023" and ("12","3") gives "12\03" and the two do not collide. The first
            // occurrence of each pair wins, and case is ignored.
            return new ProjectKnowledgeRelationDataSet(sourceDataSet.Entity, targetDataSet.Entity,
                links.DistinctBy(link => link.SourceId + "\\0" + link.TargetId, StringComparer.OrdinalIgnoreCase).ToArray());
        }

        private IReadOnlyList<ProjectKnowledgeRelationLink> ReadRequirementTestCaseLinks(
            ProjectKnowledgeDataSet sourceDataSet,
            ProjectKnowledgeDataSet targetDataSet,
            CancellationToken cancellationToken)
        {
            // IsRequirementTestCaseRelation guarantees that one side is "requirement" and the
            // other "test_case", so these two picks always land on different sets.
            ProjectKnowledgeDataSet requirementDataSet = sourceDataSet.Entity == "requirement" ? sourceDataSet : targetDataSet;
            ProjectKnowledgeDataSet testCaseDataSet = sourceDataSet.Entity == "test_case" ? sourceDataSet : targetDataSet;
            // Only test cases present in the supplied set may appear in links. OfType drops null
            // ids.
            HashSet<string> visibleTestCaseIds = testCaseDataSet.Items.Select(ItemId).OfType<string>().ToHashSet(StringComparer.OrdinalIgnoreCase);
            var links = new List<ProjectKnowledgeRelationLink>();
            foreach (ProjectKnowledgeItem item in requirementDataSet.Items)
            {
                cancellationToken.ThrowIfCancellationRequested();
                string requirementId = ItemId(item);
                // Requirement ids are used as chapter ids. An id that does not parse as an integer
                // yields no links for that item.
                if (!int.TryParse(requirementId, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int chapterId))
                {
                    continue;
                }

                // A chapter id that the project does not resolve is skipped rather than failing
                // the whole relation.
                SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter? chapter = _project.RequirementsManager.GetChapterByID(chapterId);
                if (chapter == null)
                {
                    continue;
                }

                // Chained items of other types are ignored, and each test case is matched by its
                // invariant-culture ID string against the visible set.
                foreach (SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase in SybeNix.Runtime.Code.BusinessLogic.Chaining.ChainingManager.GetChainedItems(chapter, true, false)
                    .OfType<SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase>()
                    .Where(item => visibleTestCaseIds.Contains(item.ID.ToString(System.Globalization.CultureInfo.InvariantCulture))))
                {
                    string testCaseId = testCase.ID.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    // The link keeps the caller's direction: requirement first when the
                    // requirement set is the source, otherwise test case first.
                    links.Add(sourceDataSet.Entity == "requirement" ? new ProjectKnowledgeRelationLink(requirementId, testCaseId) : new ProjectKnowledgeRelationLink(testCaseId, requirementId));
                }
            }

            return links;
        }

        /// <summary>
        /// The key owner is the entity whose items hold the foreign-key field. Each owner item
        /// yields at most one link, built from its own id and the referenced id.
        /// </summary>
        private static IReadOnlyList<ProjectKnowledgeRelationLink> ReadForeignKeyLinks(
            ProjectKnowledgeDataSet sourceDataSet,
            ProjectKnowledgeDataSet targetDataSet,
            CancellationToken cancellationToken)
        {
            ForeignKeyMapping mapping = ResolveForeignKey(sourceDataSet.Entity, targetDataSet.Entity);
            HashSet<string> sourceIds = sourceDataSet.Items.Select(ItemId).OfType<string>().ToHashSet(StringComparer.OrdinalIgnoreCase);
            HashSet<string> targetIds = targetDataSet.Items.Select(ItemId).OfType<string>().ToHashSet(StringComparer.OrdinalIgnoreCase);
            // Only the owning side is iterated. The other set serves just as a membership filter
            // through sourceIds and targetIds.
            IReadOnlyList<ProjectKnowledgeItem> keyOwners = mapping.ForeignKeyOnSource ? sourceDataSet.Items : targetDataSet.Items;
            var links = new List<ProjectKnowledgeRelationLink>();
            foreach (ProjectKnowledgeItem item in keyOwners)
            {
                cancellationToken.ThrowIfCancellationRequested();
                string ownId = ItemId(item);
                string foreignId = ValueId(item, mapping.Field);
                // A foreign id of "0" is treated as "no reference" and produces no link.
                if (ownId == null || foreignId == null || foreignId == "0")
                {
                    continue;
                }

                // Example: for planned_test_unit→test_unit (key on source, field testUnitId),
                // planned unit "7" with testUnitId 3 gives ("7","3"). For the reverse pair the
                // owners are the target's planned units, so the same item gives ("3","7").
                string sourceId = mapping.ForeignKeyOnSource ? ownId : foreignId;
                string targetId = mapping.ForeignKeyOnSource ? foreignId : ownId;
                // Both endpoints must exist in the given sets, so references to items filtered out
                // of either set are dropped.
                if (sourceIds.Contains(sourceId) && targetIds.Contains(targetId))
                {
                    links.Add(new ProjectKnowledgeRelationLink(sourceId, targetId));
                }
            }

            return links;
        }

        /// <summary>
        /// Maps an ordered entity pair to the side that owns the key and the value field that holds
        /// it. true means the field sits on the source entity's items. Each direction of a pair
        /// needs its own entry, and any pair not listed throws.
        /// </summary>
        private static ForeignKeyMapping ResolveForeignKey(string sourceEntity, string targetEntity)
        {
            return (sourceEntity, targetEntity) switch
            {
                ("requirement_folder", "requirement_document") => new ForeignKeyMapping(false, "folderId"),
                ("requirement_document", "requirement_folder") => new ForeignKeyMapping(true, "folderId"),
                ("requirement_document", "requirement") => new ForeignKeyMapping(false, "documentId"),
                ("requirement", "requirement_document") => new ForeignKeyMapping(true, "documentId"),
                ("test_unit", "planned_test_unit") => new ForeignKeyMapping(false, "testUnitId"),
                ("planned_test_unit", "test_unit") => new ForeignKeyMapping(true, "testUnitId"),
                ("test_case", "test_case_variant") => new ForeignKeyMapping(false, "testCaseId"),
                ("test_case_variant", "test_case") => new ForeignKeyMapping(true, "testCaseId"),
                ("test_case", "test_case_dependency") => new ForeignKeyMapping(false, "sourceTestCaseId"),
                ("test_case_dependency", "test_case") => new ForeignKeyMapping(true, "sourceTestCaseId"),
                ("test_case", "planned_test_case_variant") => new ForeignKeyMapping(false, "testCaseId"),
                ("planned_test_case_variant", "test_case") => new ForeignKeyMapping(true, "testCaseId"),
                ("test_case_variant", "planned_test_case_variant") => new ForeignKeyMapping(false, "testCaseVariantId"),
                ("planned_test_case_variant", "test_case_variant") => new ForeignKeyMapping(true, "testCaseVariantId"),
                ("test_case", "planned_test_case") => new ForeignKeyMapping(false, "testCaseId"),
                ("planned_test_case", "test_case") => new ForeignKeyMapping(true, "testCaseId"),
                ("test_container", "test_plan") => new ForeignKeyMapping(false, "testContainerId"),
                ("test_plan", "test_container") => new ForeignKeyMapping(true, "testContainerId"),
                ("test_plan", "test_environment") => new ForeignKeyMapping(false, "testPlanId"),
                ("test_environment", "test_plan") => new ForeignKeyMapping(true, "testPlanId"),
                ("test_plan", "test_run") => new ForeignKeyMapping(false, "testPlanId"),
                ("test_run", "test_plan") => new ForeignKeyMapping(true, "testPlanId"),
                ("test_plan", "planned_test_unit") => new ForeignKeyMapping(false, "testPlanId"),
                ("planned_test_unit", "test_plan") => new ForeignKeyMapping(true, "testPlanId"),
                ("test_environment", "test_run") => new ForeignKeyMapping(false, "testEnvironmentId"),
                ("test_run", "test_environment") => new ForeignKeyMapping(true, "testEnvironmentId"),
                ("test_run", "planned_test_unit") => new ForeignKeyMapping(false, "testRunId"),
                ("planned_test_unit", "test_run") => new ForeignKeyMapping(true, "testRunId"),
                ("test_run", "planned_test_case") => new ForeignKeyMapping(false, "testRunId"),
                ("planned_test_case", "test_run") => new ForeignKeyMapping(true, "testRunId"),
                ("planned_test_unit", "planned_test_case") => new ForeignKeyMapping(false, "plannedTestUnitId"),
                ("planned_test_case", "planned_test_unit") => new ForeignKeyMapping(true, "plannedTestUnitId"),
                ("test_run", "planned_test_case_variant") => new ForeignKeyMapping(false, "testRunId"),
                ("planned_test_case_variant", "test_run") => new ForeignKeyMapping(true, "testRunId"),
                ("planned_test_case", "planned_test_case_variant") => new ForeignKeyMapping(false, "plannedTestCaseId"),
                ("planned_test_case_variant", "planned_test_case") => new ForeignKeyMapping(true, "plannedTestCaseId"),
                ("test_case", "test_result") => new ForeignKeyMapping(false, "testCaseId"),
                ("test_run", "test_result") => new ForeignKeyMapping(false, "testRunId"),
                ("test_result", "test_run") => new ForeignKeyMapping(true, "testRunId"),
                ("planned_test_case", "test_result") => new ForeignKeyMapping(false, "plannedTestCaseId"),
                ("test_result", "planned_test_case") => new ForeignKeyMapping(true, "plannedTestCaseId"),
                ("planned_test_case_variant", "test_result") => new ForeignKeyMapping(false, "plannedTestCaseVariantId"),
                ("test_result", "planned_test_case_variant") => new ForeignKeyMapping(true, "plannedTestCaseVariantId"),
                ("test_result_definition", "test_result") => new ForeignKeyMapping(false, "testResultDefinitionId"),
                ("test_result", "test_result_definition") => new ForeignKeyMapping(true, "testResultDefinitionId"),
                ("test_result", "test_result_detail") => new ForeignKeyMapping(false, "testResultId"),
                ("test_result_detail", "test_result") => new ForeignKeyMapping(true, "testResultId"),
                ("planned_test_case_variant", "test_result_detail") => new ForeignKeyMapping(false, "plannedTestCaseVariantId"),
                ("test_result_detail", "planned_test_case_variant") => new ForeignKeyMapping(true, "plannedTestCaseVariantId"),
                ("test_result_definition", "test_result_detail") => new ForeignKeyMapping(false, "testResultDefinitionId"),
                ("test_result_detail", "test_result_definition") => new ForeignKeyMapping(true, "testResultDefinitionId"),
                _ => throw new InvalidOperationException("Für die Relation fehlt eine Fremdschlüsselabbildung."),
            };
        }

        /// <summary>
        /// Order-insensitive: it matches requirement→test_case and test_case→requirement.
        /// </summary>
        private static bool IsRequirementTestCaseRelation(string sourceEntity, string targetEntity)
        {
            return sourceEntity == "requirement" && targetEntity == "test_case" ||
                sourceEntity == "test_case" && targetEntity == "requirement";
        }

        private static string ItemId(ProjectKnowledgeItem item) => ValueId(item, "id");

        /// <summary>
        /// A missing field makes GetValueOrDefault return null, and Convert.ToString turns null
        /// into an empty string. Numbers are formatted invariantly, so 42 becomes "42" whatever the
        /// UI culture.
        /// </summary>
        private static string ValueId(ProjectKnowledgeItem item, string field)
        {
            return Convert.ToString(item.Values.GetValueOrDefault(field), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds one item per resolved release context. Each context's scoped plan, run and
        /// requirement ids are cut down to those the project's own ReadTestPlans, ReadTestRuns and
        /// ReadRequirements return.
        /// </summary>
        private ProjectKnowledgeDataSet ReadReleaseContexts(CancellationToken cancellationToken)
        {
            var resolver = new SybeNix.WebMvcApplication.Code.AI.ReleaseContexts.ProjectReleaseContextScopeResolver(null);
            SybeNix.WebMvcApplication.Code.AI.ReleaseContexts.ProjectReleaseContextScopeResult resolved = resolver.Resolve(_project, _user);
            // An invalid stored document gives an empty data set that carries the invalid-document
            // warning. The plan, run and requirement reads are then skipped.
            if (!resolved.StoredDocumentIsValid)
            {
                return DataSet("release_context", ProjectKnowledgeLocalization.ReleaseContext, Array.Empty<ProjectKnowledgeItem>(), _links.ReleaseContexts(),
                    [SybeNix.WebMvcApplication.Localization.ProjectReleaseContextWebLocalization.Get("UiReleaseContextKnowledgeInvalid_Manual")]);
            }

            // The three lookups are built once and shared by every context, rather than read again
            // per context.
            IReadOnlyDictionary<int, string> plans = VisibleTitles(ReadTestPlans(cancellationToken));
            IReadOnlyDictionary<int, string> runs = VisibleTitles(ReadTestRuns(cancellationToken));
            IReadOnlyDictionary<int, string> requirements = VisibleTitles(ReadRequirements(cancellationToken));
            ProjectKnowledgeItem[] items = resolved.Contexts.Select(scope =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.ProjectReleaseContext context = scope.Context;
                IReadOnlyList<KeyValuePair<int, string>> visiblePlans = Visible(scope.VisibleTestPlanIds, plans);
                IReadOnlyList<KeyValuePair<int, string>> visibleRuns = Visible(scope.VisibleTestRunIds, runs);
                IReadOnlyList<KeyValuePair<int, string>> visibleRequirements = Visible(scope.VisibleRequirementIds, requirements);
                // Example: 2 visible plans, 0 runs and 1 requirement give 3, so hasExplicitScope
                // is true and the quality code is "explicit_scope". Scope ids that are all outside
                // the lookups give 0 and "no_visible_scope".
                int visibleCount = visiblePlans.Count + visibleRuns.Count + visibleRequirements.Count;
                bool hasScope = visibleCount > 0;
                return Item("release_context", context.Id, context.Title, _links.ReleaseContexts(), new Dictionary<string, object?>
                {
                    ["id"] = context.Id.ToString("D"),
                    ["title"] = context.Title,
                    ["kindCode"] = context.Kind.ToString(),
                    ["kind"] = SybeNix.WebMvcApplication.Localization.ProjectReleaseContextWebLocalization.Kind(context.Kind),
                    ["statusCode"] = context.Status.ToString(),
                    ["status"] = SybeNix.WebMvcApplication.Localization.ProjectReleaseContextWebLocalization.Status(context.Status),
                    ["startDate"] = Date(context.StartDate),
                    ["endDate"] = Date(context.EndDate),
                    ["externalReference"] = context.ExternalReference,
                    ["visibleTestPlanCount"] = visiblePlans.Count,
                    ["visibleTestPlans"] = Titles(visiblePlans),
                    ["visibleTestRunCount"] = visibleRuns.Count,
                    ["visibleTestRuns"] = Titles(visibleRuns),
                    ["visibleRequirementCount"] = visibleRequirements.Count,
                    ["visibleRequirements"] = Titles(visibleRequirements),
                    ["hasExplicitScope"] = hasScope,
                    ["dataQualityCode"] = hasScope ? "explicit_scope" : "no_visible_scope",
                    ["dataQuality"] = SybeNix.WebMvcApplication.Localization.ProjectReleaseContextWebLocalization.Get(hasScope
                        ? "UiReleaseContextDataQualityExplicit_Manual" : "UiReleaseContextDataQualityEmpty_Manual"),
                });
            }).ToArray();

            // The "empty" warning is added only when resolution succeeded but returned no
            // contexts.
            string[] warnings = items.Length == 0
                ? new[] { SybeNix.WebMvcApplication.Localization.ProjectReleaseContextWebLocalization.Get("UiReleaseContextKnowledgeEmpty_Manual") }
                : Array.Empty<string>();
            return DataSet("release_context", ProjectKnowledgeLocalization.ReleaseContext, items, _links.ReleaseContexts(), warnings);
        }

        /// <summary>
        /// Builds an id→title lookup. The checked cast throws OverflowException for an id outside
        /// the int range instead of wrapping, and ToDictionary throws on a duplicate id.
        /// </summary>
        private static IReadOnlyDictionary<int, string> VisibleTitles(ProjectKnowledgeDataSet dataSet)
        {
            return dataSet.Items.ToDictionary(item => checked((int)Integer(item, "id")), item => Text(item, "title"));
        }

        /// <summary>
        /// Keeps the scope's id order and drops ids missing from the lookup. Repeated ids are not
        /// merged, so ids [4, 9, 4] with lookup {4: "A"} give [(4,"A"), (4,"A")].
        /// </summary>
        private static IReadOnlyList<KeyValuePair<int, string>> Visible(IReadOnlyList<int> ids, IReadOnlyDictionary<int, string> visible)
        {
            return ids.Where(visible.ContainsKey).Select(id => new KeyValuePair<int, string>(id, visible[id])).ToArray();
        }

        /// <summary>
        /// Joins titles in list order with "; ", so "Plan A" and "Plan B" become "Plan A; Plan B".
        /// An empty list gives an empty string.
        /// </summary>
        private static string Titles(IReadOnlyList<KeyValuePair<int, string>> values)
        {
            return string.Join("; ", values.Select(item => item.Value));
        }

        /// <summary>
        /// A date becomes midnight at the start of that day with UTC kind, and a null date stays
        /// null.
        /// </summary>
        private static DateTime? Date(DateOnly? value)
        {
            return value?.ToDateTime(TimeOnly.MinValue, DateTimeKind.Utc);
        }
    }
}
