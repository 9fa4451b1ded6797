/*
 * Validates and applies changes to the list of test cases that a source test case depends on:
 * listing them, searching for candidate targets, creating, bulk adding, deleting, reordering and
 * changing a dependency's rule. Every entry point starts in ResolveSource, which checks the id,
 * the user's rights and the project feature flag; the per-dependency operations continue through
 * ResolveDependency. Each mutating method first calls its Validate counterpart and writes only
 * when the result is a success and, where the result has one, IsChanged is true. Writes happen
 * inside a TestLibraryVersionChange begun on the source and completed after the write. Dependency
 * lists are sorted by the dependency type's own ordering, and their size is capped by a
 * configurable maximum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Config;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    using Projects = SybeNix.Runtime.Code.BusinessLogic.Projects;

    /// <summary>
    /// Handles test case dependencies without rendering Razor Pages.
    /// </summary>
    public sealed class TestCaseDependencyService
    {
        /// <summary>
        /// Used when the "MaxDependencies" setting is missing, not an integer, or not positive.
        /// </summary>
        public const int DefaultMaximumDependencyCount = 10;
        /// <summary>
        /// Search text is trimmed and then cut to this many characters before matching.
        /// </summary>
        public const int MaximumTargetQueryLength = 200;

        /// <summary>
        /// Returns null, not a failure code, when the source cannot be resolved. Dependencies whose
        /// target is gone or hidden from the user are left out of the items.
        /// </summary>
        public TestCaseDependencyContext CreateContext(Projects.Project project, User user, int sourceTestCaseId)
        {
            var access = ResolveSource(project, user, sourceTestCaseId);

            if(!access.IsSuccess)
                return null;

            // OrderBy(item => item) relies on the dependency type's own comparison, so items come
            // out in the same order as GetDependencies produces.
            var items = project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(access.Source).OrderBy(item => item)
                .Where(item =>
                {
                    var target = item.DependsOnTestCase;
                    return target != null &&
                           new TestCaseTreeController(project, user).CanViewTestCase(target);
                })
                .Select(item => new TestCaseDependencyContextItem(item.ID,item.DependsOnTestCaseID,item.DependsOnTestCase?.TitleIntelligent ?? string.Empty,
                        item.DependsOnTestCase?.VisualParentPath ?? string.Empty, item.OrderPosition,item.Rule.DeclaredName()))
                .ToArray();

            return new TestCaseDependencyContext( access.Source.ID,access.Source.TitleIntelligent ?? string.Empty,access.Source.VisualParentPath ?? string.Empty,
                    GetMaximumDependencyCount(),items,TestCaseDependencyDirections.All);
        }

        /// <summary>
        /// For Removal the candidates are the source's current dependency targets. Otherwise they
        /// are all active test cases that CanUseAsDependency allows as dependencies of the source.
        /// Both sets are then filtered by visibility and query, sorted, and cut to maximumCount.
        /// </summary>
        public IReadOnlyList<TestCase> FindTargets(Projects.Project project,User user,int sourceTestCaseId,
            TestCaseDependencyOperation operation,string query,int maximumCount)
        {
            // A non-positive maximumCount returns an empty list before any project lookup.
            if(maximumCount <= 0)
                return Array.Empty<TestCase>();

            var access = ResolveSource(project,user,sourceTestCaseId);

            if(access == null || !access.IsSuccess)
                return Array.Empty<TestCase>();

            var source = access.Source;

            if(source == null)
                return Array.Empty<TestCase>();

            // Normalizing here means a whitespace-only query becomes empty and so matches every
            // candidate in Matches.
            query = NormalizeQuery(query);
            var treeController = new TestCaseTreeController(project, user);

            var candidates =
                operation == TestCaseDependencyOperation.Removal
                    ? project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(source).Select(item => item.DependsOnTestCase).OfType<TestCase>()
                    : project.TestCaseManager.GetAllTestCasesDeepFlat(onlyConsideringActiveTestCases: true,testCaseIDToFindParentsFor: source.ID)
                        .Where(item => project.TestCaseManager.CanUseAsDependency(item.ID, source.ID));

            // Take runs after OrderBy, so with maximumCount 5 and 12 matches the first 5 in sort
            // order are returned.
            return candidates.Where(treeController.CanViewTestCase)
                .Where(item => Matches(item, query)).OrderBy(item => item).Take(maximumCount).ToArray();
        }

        /// <summary>
        /// Produces a hash of the state that a dependency change depends on: feature flag, current
        /// maximum, source id and title, optional target id and title, and every dependency as
        /// id:targetId:position:rule. A change to any of these gives a different value.
        /// </summary>
        public string Fingerprint(Projects.Project project,TestCase source,TestCase target = null)
        {
            var dependencies = project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(source).OrderBy(item => item)
                .Select(item => $"{item.ID}:{item.DependsOnTestCaseID}:{item.OrderPosition}:{(int)item.Rule}");

            // Fields are separated by U+001F and dependency rows by U+001E, so that text inside
            // titles does not run into the neighbouring field. A null target contributes two empty
            // fields.
            var input = string.Join('\u001F',
                project.Settings.EnableTestCaseDependencies,
                GetMaximumDependencyCount().ToString(CultureInfo.InvariantCulture),
                source.ID.ToString(CultureInfo.InvariantCulture),
                source.Title ?? string.Empty,
                target?.ID.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
                target?.Title ?? string.Empty,
                string.Join('\u001E', dependencies));

            // Convert.ToHexString of a 32-byte SHA-256 digest yields 64 uppercase hex characters.
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        }

        /// <summary>
        /// Null becomes empty; for example, a 250-character query (after trimming) keeps only its
        /// first 200 characters.
        /// </summary>
        private static string NormalizeQuery(string value)
        {
            value = value?.Trim() ?? string.Empty;
            return value.Length <= MaximumTargetQueryLength
                ? value
                : value.Substring(0, MaximumTargetQueryLength);
        }

        /// <summary>
        /// Matches when the query is empty, or when it appears case-insensitively under the current
        /// culture in the title or the parent path. A null title or path counts as no match.
        /// </summary>
        private static bool Matches(TestCase item,string query)
        {
            if(string.IsNullOrWhiteSpace(query))
                return true;

            return (item.TitleIntelligent?.Contains(query, StringComparison.CurrentCultureIgnoreCase) ?? false) ||
                   (item.VisualParentPath?.Contains(query, StringComparison.CurrentCultureIgnoreCase) ?? false);
        }

        /// <summary>
        /// An existing dependency for the same target comes back from ValidateCreate with IsChanged
        /// false, so repeating the call returns it without creating a duplicate.
        /// </summary>
        public TestCaseDependencyResult Create(Projects.Project project,User user,int sourceTestCaseId,int targetTestCaseId)
        {
            var validation = ValidateCreate(project,user,sourceTestCaseId,targetTestCaseId);

            if(!validation.IsSuccess || !validation.IsChanged)
                return validation;

            // Complete runs only after the dependency has been created. If creation throws,
            // disposal happens without Complete. The ?. allows Begin to return null.
            using(var versionChange = TestLibraryVersionChange.Begin(validation.Source,user))
            {
                var dependency = project.TestCaseManager.CreateNewTestCaseDependency(validation.Source,validation.Target);
                versionChange?.Complete();
                return TestCaseDependencyResult.Succeeded(validation.Source,validation.Target,dependency,true);
            }
        }

        /// <summary>
        /// Check order: source access, target existence, target visibility, existing dependency,
        /// maximum count, then CanUseAsDependency. A success with IsChanged true and a null
        /// dependency means the create may proceed.
        /// </summary>
        public TestCaseDependencyResult ValidateCreate(Projects.Project project,User user,int sourceTestCaseId,int targetTestCaseId)
        {
            var access = ResolveSource(project,user,sourceTestCaseId);

            if(!access.IsSuccess)
                return TestCaseDependencyResult.Failed(access.Code);

            var target = project.TestCaseManager.GetTestCaseByID(targetTestCaseId);

            if(target == null)
                return TestCaseDependencyResult.Failed(TestCaseDependencyCode.TargetNotFound);

            if(!new TestCaseTreeController(project,user).CanViewTestCase(target))
                return TestCaseDependencyResult.Failed(TestCaseDependencyCode.Denied);

            var dependencies = GetDependencies(project, access.Source);
            var existing = dependencies.FirstOrDefault(item => item.DependsOnTestCaseID == target.ID);

            // This check comes before the count check. With a maximum of 10 and 10 dependencies,
            // an already linked target yields unchanged success, while a new target yields
            // MaximumReached.
            if(existing != null)
                return TestCaseDependencyResult.Succeeded(access.Source,target,existing,false);

            if(dependencies.Count >= GetMaximumDependencyCount())
                return TestCaseDependencyResult.Failed(TestCaseDependencyCode.MaximumReached);

            if(!project.TestCaseManager.CanUseAsDependency(target.ID,access.Source.ID))
                return TestCaseDependencyResult.Failed(TestCaseDependencyCode.InvalidRelation);

            return TestCaseDependencyResult.Succeeded(access.Source,target,null,true);
        }

        /// <summary>
        /// ValidateDelete always marks success as changed, so every successful validation leads to
        /// a delete. The returned result still references the deleted dependency.
        /// </summary>
        public TestCaseDependencyResult Delete(Projects.Project project, User user, int sourceTestCaseId, int dependencyId)
        {
            var validation = ValidateDelete(project, user, sourceTestCaseId, dependencyId);

            if (!validation.IsSuccess)
                return validation;

            // A using declaration disposes the version change at method exit, after Complete has
            // been called.
            using var versionChange = TestLibraryVersionChange.Begin(validation.Source, user);
            validation.Dependency.Delete();
            versionChange?.Complete();

            return validation;
        }

        public TestCaseDependencyResult ValidateDelete(Projects.Project project, User user, int sourceTestCaseId, int dependencyId)
        {
            var resolved = ResolveDependency(project, user, sourceTestCaseId, dependencyId);

            if (!resolved.IsSuccess)
                return resolved;

            return resolved with {IsChanged = true};
        }

        /// <summary>
        /// The list is reloaded and the index searched again inside the version change; the
        /// destination index comes from the validation result. Example: [A,B,C,D] with C moved "up"
        /// gives currentIndex 2 and new index 1. Removal leaves [A,B,D], insertion gives [A,C,B,D],
        /// and positions 0 to 3 are then stored.
        /// </summary>
        public TestCaseDependencyReorderResult Reorder(Projects.Project project, User user, int sourceTestCaseId, int dependencyId, string direction)
        {
            var validation = ValidateReorder(project, user, sourceTestCaseId, dependencyId, direction);

            if (!validation.IsSuccess || !validation.IsChanged)
                return validation;

            using var versionChange = TestLibraryVersionChange.Begin(validation.Source, user);
            var dependencies = GetDependencies(project, validation.Source);
            int currentIndex = dependencies.FindIndex(item => item.ID == dependencyId);

            int newIndex = validation.AfterIndex;

            var dependency = dependencies[currentIndex];
            dependencies.RemoveAt(currentIndex);
            dependencies.Insert(newIndex, dependency);

            // Renumbering the whole list keeps positions dense and in list order after the move.
            StoreOrderPositions(dependencies);
            versionChange?.Complete();

            return validation;
        }

        /// <summary>
        /// An invalid direction is rejected before any lookup. IsChanged is false when the computed
        /// index equals the current one, for example when the first entry is moved up or a single
        /// entry is moved anywhere.
        /// </summary>
        public TestCaseDependencyReorderResult ValidateReorder(Projects.Project project, User user, int sourceTestCaseId, int dependencyId, string direction)
        {
            if (!TestCaseDependencyDirections.TryNormalize(direction, out string normalizedDirection))
                return TestCaseDependencyReorderResult.Failed(TestCaseDependencyCode.InvalidDirection);

            var resolved = ResolveDependency(project, user, sourceTestCaseId, dependencyId);

            if (!resolved.IsSuccess)
                return TestCaseDependencyReorderResult.Failed(resolved.Code);

            var dependencies = GetDependencies(project, resolved.Source);
            int currentIndex = dependencies.FindIndex(item => item.ID == dependencyId);
            int newIndex = CalculateNewIndex(currentIndex, dependencies.Count, normalizedDirection);

            return TestCaseDependencyReorderResult.Succeeded(resolved, currentIndex, newIndex, newIndex != currentIndex);
        }

        /// <summary>
        /// Collects candidates from the explicit test case ids and from every viewable test case
        /// under the given test units. Any missing or non-viewable id or unit fails the whole call
        /// before anything is written. The candidates are then added in sort order until the
        /// maximum is reached, and the rest are counted as skipped.
        /// </summary>
        public TestCaseDependencyBulkResult AddBulk(Projects.Project project, User user, int sourceTestCaseId, IEnumerable<int> targetTestCaseIds, IEnumerable<int> targetTestUnitIds)
        {
            var source = ResolveSource(project, user, sourceTestCaseId);

            if (!source.IsSuccess)
                return TestCaseDependencyBulkResult.Failed(source.Code);

            var candidates = new List<TestCase>();
            var candidateIds = new HashSet<int>();

            // The HashSet removes duplicates across both id lists, so a test case named directly
            // and also found under a unit is considered once, at its first position.
            void AddCandidate(TestCase candidate)
            {
                if (candidateIds.Add(candidate.ID))
                    candidates.Add(candidate);
            }

            var testCaseTreeController = new TestCaseTreeController(project, user);
            var testUnitTreeController = new TestUnitTreeController(project, user);

            // Ids of zero or below are ignored, and a null id list is treated as empty.
            foreach (int testCaseId in PositiveDistinct(targetTestCaseIds))
            {
                var target = project.TestCaseManager.GetTestCaseByID(testCaseId);

                if (target == null)
                    return TestCaseDependencyBulkResult.Failed(TestCaseDependencyCode.TargetNotFound);

                if (!testCaseTreeController.CanViewTestCase(target))
                    return TestCaseDependencyBulkResult.Failed(TestCaseDependencyCode.Denied);

                AddCandidate(target);
            }

            foreach (int testUnitId in PositiveDistinct(targetTestUnitIds))
            {
                var testUnit = project.TestUnitManager.GetTestUnitByID(testUnitId);

                if (testUnit == null)
                    return TestCaseDependencyBulkResult.Failed(TestCaseDependencyCode.TestUnitNotFound);

                if (!testUnitTreeController.CanViewTestUnit(testUnit))
                    return TestCaseDependencyBulkResult.Failed(TestCaseDependencyCode.Denied);

                // Hidden test cases under a visible unit are dropped silently rather than failing
                // the call.
                foreach (var childCandidate in testUnit.ChildTestCasesDeepFlat.Where(testCaseTreeController.CanViewTestCase))
                {
                    AddCandidate(childCandidate);
                }
            }

            // Reached when both id lists are empty after filtering, or when the units hold no
            // visible test cases.
            if (candidates.Count == 0)
                return TestCaseDependencyBulkResult.Failed(TestCaseDependencyCode.NoCandidates);

            var dependencies = GetDependencies(project, source.Source);
            var existingDependencyIds = dependencies.Select(item => item.DependsOnTestCaseID).ToHashSet();
            int dependencyCount = dependencies.Count;
            int maximumDependencyCount = GetMaximumDependencyCount();
            // The version change is begun and completed even when every candidate ends up skipped.
            using var versionChange = TestLibraryVersionChange.Begin(source.Source, user);
            int addedCount = 0;
            int skippedCount = 0;

            // The sort order decides which candidates fit under the cap. With a maximum of 10, 8
            // existing dependencies and 5 allowed new candidates, the first 2 are added and 3 are
            // skipped.
            foreach (var candidate in candidates.OrderBy(item => item))
            {
                if (dependencyCount >= maximumDependencyCount ||
                    candidate.ID == source.Source.ID ||
                    existingDependencyIds.Contains(candidate.ID) ||
                    !project.TestCaseManager.CanUseAsDependency(candidate.ID, source.Source.ID))
                {
                    skippedCount++;
                    continue;
                }

                project.TestCaseManager.CreateNewTestCaseDependency(source.Source, candidate);
                // Updating the set and the count here keeps the checks above accurate for the
                // following candidates in the same loop.
                existingDependencyIds.Add(candidate.ID);
                dependencyCount++;
                addedCount++;
            }

            versionChange?.Complete();

            return TestCaseDependencyBulkResult.Succeeded(source.Source, addedCount, skippedCount);
        }

        /// <summary>
        /// Check order: positive id, existence, then active user, visibility and update right
        /// together (Denied), and only then the feature flag. A user without rights therefore sees
        /// Denied even when the feature is off.
        /// </summary>
        public TestCaseDependencyAccess ResolveSource(Projects.Project project,User user,int sourceTestCaseId)
        {
            if(sourceTestCaseId <= 0)
                return TestCaseDependencyAccess.Failed(TestCaseDependencyCode.SourceNotFound);

            var source = project.TestCaseManager.GetTestCaseByID(sourceTestCaseId);

            if(source == null)
                return TestCaseDependencyAccess.Failed(TestCaseDependencyCode.SourceNotFound);

            var basicsService = new TestLibraryBasicsService();

            if(!user.IsActive ||
               !new TestCaseTreeController(project,user).CanViewTestCase(source) ||
               !basicsService.CanUpdate(project,user,source))
            {
                return TestCaseDependencyAccess.Failed(TestCaseDependencyCode.Denied);
            }

            if(!project.Settings.EnableTestCaseDependencies)
                return TestCaseDependencyAccess.Failed(TestCaseDependencyCode.FeatureDisabled);

            return TestCaseDependencyAccess.Succeeded(source);
        }

        /// <summary>
        /// The dependency is looked up only within the source's own list, so the id of another test
        /// case's dependency gives DependencyNotFound. Its target must still exist and be visible.
        /// Success is returned with IsChanged false.
        /// </summary>
        public TestCaseDependencyResult ResolveDependency(Projects.Project project,User user,int sourceTestCaseId,int dependencyId)
        {
            var access = ResolveSource(project,user,sourceTestCaseId);

            if(!access.IsSuccess)
                return TestCaseDependencyResult.Failed(access.Code);

            var dependency = GetDependencies(project, access.Source).FirstOrDefault(item => item.ID == dependencyId);

            if(dependency == null)
                return TestCaseDependencyResult.Failed(TestCaseDependencyCode.DependencyNotFound);

            var target = dependency.DependsOnTestCase;

            if(target == null || !new TestCaseTreeController(project,user).CanViewTestCase(target))
                return TestCaseDependencyResult.Failed(TestCaseDependencyCode.Denied);

            return TestCaseDependencyResult.Succeeded(access.Source,target,dependency,false);
        }

        /// <summary>
        /// Reads the setting on every call and parses it with the invariant culture. "25" gives 25,
        /// while "0", "-3", "abc" or a missing value gives 10.
        /// </summary>
        public static int GetMaximumDependencyCount()
        {
            string value = FlexibleConfigurationManager.AppSettings["MaxDependencies"];

            return int.TryParse(value,NumberStyles.Integer,CultureInfo.InvariantCulture,out int result) && result > 0
                ? result
                : DefaultMaximumDependencyCount;
        }

        /// <summary>
        /// Returns a new sorted list that callers may reorder without affecting the manager's
        /// collection.
        /// </summary>
        private static List<TestCaseDependency> GetDependencies(Projects.Project project, TestCase source)
        {
            return project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(source).OrderBy(item => item).ToList();
        }

        private static IEnumerable<int> PositiveDistinct(IEnumerable<int> values)
        {
            return values?.Where(value => value > 0).Distinct() ?? Array.Empty<int>();
        }

        /// <summary>
        /// A missing entry (-1) or a list of at most one item keeps the index. "first", "last" and
        /// "up" are handled explicitly; any other normalised direction moves one place down,
        /// limited to the last index. Example: index 3 of 4 moved down stays at 3.
        /// </summary>
        private static int CalculateNewIndex(int currentIndex, int count, string direction)
        {
            if (currentIndex < 0 || count <= 1)
                return currentIndex;

            return direction switch
            {
                "first" => 0,
                "last" => count - 1,
                "up" => Math.Max(0, currentIndex - 1),
                _ => Math.Min(count - 1, currentIndex + 1)
            };
        }

        /// <summary>
        /// Stores only entries whose position differs from their list index, synchronously.
        /// Afterwards positions run 0 to n-1 in list order.
        /// </summary>
        private static void StoreOrderPositions(IReadOnlyList<TestCaseDependency> dependencies)
        {
            for (int position = 0; position < dependencies.Count; position++)
            {
                var dependency = dependencies[position];

                if (dependency.OrderPosition == position)
                    continue;

                dependency.OrderPosition = position;
                ((IOrderPosition)dependency).StoreOrderPosition(new OrderPositionStoreInformation { AsynchronousMode = AsynchronousMode.Synchronous });
            }
        }

        /// <summary>
        /// The int is cast to the enum only after ValidateRule has confirmed it is a defined value;
        /// Store then persists the dependency.
        /// </summary>
        public TestCaseDependencyResult SetRule(Projects.Project project, User user, int sourceTestCaseId, int dependencyId, int rule)
        {
            var validation = ValidateRule(project, user, sourceTestCaseId, dependencyId, rule);

            if (!validation.IsSuccess || !validation.IsChanged)
                return validation;

            using var versionChange = TestLibraryVersionChange.Begin(validation.Source, user);
            validation.Dependency.Rule = (TestCaseDependencyRule)rule;
            validation.Dependency.Store();
            versionChange?.Complete();

            return validation;
        }

        /// <summary>
        /// The dependency is resolved before the rule is checked, so an unknown dependency reports
        /// DependencyNotFound even when the rule is invalid. Setting the current rule again returns
        /// an unchanged success.
        /// </summary>
        public TestCaseDependencyResult ValidateRule(Projects.Project project, User user, int sourceTestCaseId, int dependencyId, int rule)
        {
            var resolved = ResolveDependency(project, user, sourceTestCaseId, dependencyId);

            if (!resolved.IsSuccess)
                return resolved;

            if (!Enum.IsDefined(typeof(TestCaseDependencyRule), rule))
                return TestCaseDependencyResult.Failed(TestCaseDependencyCode.InvalidRule);

            if ((int)resolved.Dependency.Rule == rule)
                return resolved;

            return resolved with {IsChanged = true};
        }
    }
}
