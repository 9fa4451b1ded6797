/*
 * Decides whether a test case and a requirement chapter may be linked or unlinked, and then makes
 * that change. Validate checks that requirements are enabled, that both items exist, the user's
 * rights, and whether the operation would change anything. It also checks that the user can view
 * every chain element the change would touch. Apply and ApplyFromRequirementPerspective call
 * Validate again and reach ChainingManager only for a plan that succeeded and changes something.
 * FindTargets runs Validate for each candidate chapter. Links are detected through chain unique
 * IDs that both items share, and Fingerprint hashes both items together with their chain networks.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed class TestLibraryRequirementLinkService
{
    /// <summary>
    /// NormalizeQuery trims the query text passed to FindTargets and cuts it to this many
    /// characters.
    /// </summary>
    public const int MaximumTargetQueryLength = 200;

    /// <summary>
    /// The checks run in order, and the first one that fails returns Failed with its code. An
    /// operation that would change nothing returns Succeeded with IsChanged false and impact 0
    /// before any impacted items are checked for visibility.
    /// </summary>
    public TestLibraryRequirementLinkPlan Validate(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        int testCaseId,
        int requirementChapterId,
        TestLibraryRequirementLinkOperation operation)
    {
        if (!project.Settings.RequirementsEnabled)
            return TestLibraryRequirementLinkPlan.Failed(TestLibraryRequirementLinkCode.RequirementsDisabled);

        var testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);

        if (DBObjectBase.IsNullOrEmpty(testCase))
            return TestLibraryRequirementLinkPlan.Failed(TestLibraryRequirementLinkCode.TestCaseNotFound);

        var chapter = project.RequirementsManager.GetChapterByID(requirementChapterId, DataCacheUsage.AlwaysUpToDate);

        if (DBObjectBase.IsNullOrEmpty(chapter))
            return TestLibraryRequirementLinkPlan.Failed(TestLibraryRequirementLinkCode.RequirementChapterNotFound);

        if (!CanManage(project, user, testCase, chapter, operation))
            return TestLibraryRequirementLinkPlan.Failed(TestLibraryRequirementLinkCode.Denied);

        var isLinked = AreLinked(testCase, chapter);

        // For example, Link on a pair that is not linked gives true, while Unlink on that same
        // pair gives false and ends as a no-op success.
        var isChanged = operation == TestLibraryRequirementLinkOperation.Link
            ? !isLinked
            : isLinked;

        if (!isChanged)
            return TestLibraryRequirementLinkPlan.Succeeded(testCase, chapter, false, 0);

        var impact = operation == TestLibraryRequirementLinkOperation.Link
            ? GetLinkImpact(testCase, chapter)
            : GetUnlinkImpact(testCase, chapter);

        // If the user cannot view any impacted element, including element types CanView does not
        // recognise, the whole operation is denied. On success, impact.Length becomes the plan's
        // impact count.
        return impact.Any(item => !CanView(project, user, item))
            ? TestLibraryRequirementLinkPlan.Failed(TestLibraryRequirementLinkCode.Denied)
            : TestLibraryRequirementLinkPlan.Succeeded(testCase, chapter, true, impact.Length);
    }

    public TestLibraryRequirementLinkResult Apply(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        int testCaseId,
        int requirementChapterId,
        TestLibraryRequirementLinkOperation operation)
    {
        // Validation runs again here, so rights and link state are checked at the moment of the
        // change rather than taken from an earlier call.
        var plan = Validate(project, user, testCaseId, requirementChapterId, operation);

        // Failures and no-op plans come back with the plan's own code and a false changed flag,
        // and the chain is not touched.
        if (!plan.IsSuccess || !plan.IsChanged)
            return new TestLibraryRequirementLinkResult(plan.Code, plan.TestCase, plan.RequirementChapter, false, plan.ImpactCount);

        // Link goes through a ChainingManager instance with a null third argument. Unlink uses the
        // static removal with the test case passed first.
        if (operation == TestLibraryRequirementLinkOperation.Link)
            new ChainingManager(project).LinkChainElementToOtherChainElement(plan.TestCase!, plan.RequirementChapter!, null, user);
        else
            ChainingManager.RemoveElementFromChainUniqueID(plan.TestCase!, plan.RequirementChapter!, user);

        return new TestLibraryRequirementLinkResult(
            TestLibraryRequirementLinkCode.Succeeded,
            plan.TestCase,
            plan.RequirementChapter,
            true,
            plan.ImpactCount);
    }

    public TestLibraryRequirementLinkResult ApplyFromRequirementPerspective(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        int testCaseId,
        int requirementChapterId)
    {
        // Always validated as Unlink, so this path can only remove an existing link.
        var plan = Validate(
            project,
            user,
            testCaseId,
            requirementChapterId,
            TestLibraryRequirementLinkOperation.Unlink);

        if (!plan.IsSuccess || !plan.IsChanged)
            return new TestLibraryRequirementLinkResult(plan.Code, plan.TestCase, plan.RequirementChapter, false, plan.ImpactCount);

        // The arguments are in the reverse order of Apply's unlink call: the chapter comes first
        // and the test case second.
        ChainingManager.RemoveElementFromChainUniqueID(plan.RequirementChapter!, plan.TestCase!, user);

        return new TestLibraryRequirementLinkResult(
            TestLibraryRequirementLinkCode.Succeeded,
            plan.TestCase,
            plan.RequirementChapter,
            true,
            plan.ImpactCount);
    }

    /// <summary>
    /// Returns at most maximumCount chapters for which Validate reports a successful, changing
    /// operation. For Unlink the candidates are only the chapters already chained to the test case.
    /// For Link they are every chapter in the project.
    /// </summary>
    public IReadOnlyList<ReqChapter> FindTargets(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        TestCase testCase,
        TestLibraryRequirementLinkOperation operation,
        string? query,
        int maximumCount)
    {
        // A zero or negative maximum, or a test case the user cannot use, gives an empty list
        // without scanning any candidates.
        if (maximumCount <= 0 || !CanUseTestCase(project, user, testCase))
            return Array.Empty<ReqChapter>();

        query = NormalizeQuery(query);

        var candidates = operation == TestLibraryRequirementLinkOperation.Unlink
            ? ChainingManager.GetChainedItems(testCase, true, false).OfType<ReqChapter>()
            : project.RequirementsManager.GetAllReqChaptersDeepFlat().Cast<ReqChapter>();

        var result = new List<ReqChapter>();

        // Candidates are sorted by full visual path, ignoring case in the current culture, so the
        // results come out in that order. Validate runs once for each matching candidate until the
        // limit is reached, so rejected candidates add to the cost.
        foreach (var chapter in candidates
            .Where(chapter => Matches(chapter, query))
            .OrderBy(chapter => ((IVisualPathProvider)chapter).FullVisualPath, StringComparer.CurrentCultureIgnoreCase))
        {
            var plan = Validate(project, user, testCase.ID, chapter.ID, operation);

            if (plan is { IsSuccess: true, IsChanged: true })
                result.Add(chapter);

            // The count is checked after each add, so the loop stops as soon as the limit is
            // reached.
            if (result.Count >= maximumCount)
                break;
        }

        return result;
    }

    /// <summary>
    /// Requires requirements to be enabled, an active user, rights to view the test case, and
    /// rights to show its linked items.
    /// </summary>
    public bool CanUseTestCase(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        TestCase testCase)
        => project.Settings.RequirementsEnabled
            && user.IsActive
            && new TestCaseTreeController(project, user).CanViewTestCase(testCase)
            && new TestCaseUserActionsController(project, user).CanShowLinkedItems(testCase);

    /// <summary>
    /// The six fields are joined with U+001F and hashed with SHA-256, giving a 64-character
    /// uppercase hex string. A null title counts as empty. Because both chain networks are
    /// included, any change to either item's chained elements or their chain IDs gives a different
    /// value.
    /// </summary>
    public string Fingerprint(TestCase testCase, ReqChapter chapter)
    {
        var values = new[]
        {
            testCase.ID.ToString(CultureInfo.InvariantCulture),
            testCase.Title ?? string.Empty,
            chapter.ID.ToString(CultureInfo.InvariantCulture),
            ((ITitle)chapter).Title ?? string.Empty,
            FingerprintNetwork(testCase),
            FingerprintNetwork(chapter)
        };

        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join('\u001F', values))));
    }

    /// <summary>
    /// Two items are linked when they share at least one chain unique ID, compared ordinally. A
    /// null ID array counts as empty, so an item with no IDs is never linked.
    /// </summary>
    public static bool AreLinked(TestCase testCase, ReqChapter chapter)
        => GetChainIds(testCase).Intersect(GetChainIds(chapter), StringComparer.Ordinal).Any();

    private bool CanManage(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        TestCase testCase,
        ReqChapter chapter,
        TestLibraryRequirementLinkOperation operation)
    {
        // Both items must be viewable before the rights specific to the operation are checked.
        if (!CanUseTestCase(project, user, testCase)
            || !new ReqChapterTreeController(project, user).CanViewChapter(chapter))
            return false;

        var controller = new ReqChapterUserActionsController(project, user);

        // Link needs CanLinkToTestCase on the chapter, while Unlink needs only CanShowLinkedItems
        // on it.
        return operation == TestLibraryRequirementLinkOperation.Link
            ? controller.CanLinkToTestCase(chapter)
            : controller.CanShowLinkedItems(chapter);
    }

    /// <summary>
    /// The impact is everything chained to either side plus both items themselves. Duplicates are
    /// removed by "table:id", ignoring case, and the first occurrence is kept.
    /// </summary>
    private static IChainElement[] GetLinkImpact(TestCase testCase, ReqChapter chapter)
        => ChainingManager.GetChainedItems(testCase, true, false)
            .Concat(ChainingManager.GetChainedItems(chapter, true, false))
            .Append(chapter)
            .Append(testCase)
            .DistinctBy(item => $"{item.ChainItemTableName}:{item.ChainItemID}", StringComparer.OrdinalIgnoreCase)
            .ToArray();

    /// <summary>
    /// Only the chapter's side is counted, limited to elements that carry an ID shared by both
    /// items. For example, test case IDs {A,B} and chapter IDs {B,C} give the common set {B}. A
    /// chained element with {C} is then left out, while one with {B,C} is kept.
    /// </summary>
    private static IChainElement[] GetUnlinkImpact(TestCase testCase, ReqChapter chapter)
    {
        var commonChainIds = GetChainIds(testCase)
            .Intersect(GetChainIds(chapter), StringComparer.Ordinal)
            .ToHashSet(StringComparer.Ordinal);

        return ChainingManager.GetChainedItems(chapter, true, false)
            .Append(chapter)
            .Where(item => GetChainIds(item).Any(commonChainIds.Contains))
            .DistinctBy(item => $"{item.ChainItemTableName}:{item.ChainItemID}", StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// Any other element type returns false, which makes Validate deny the operation.
    /// </summary>
    private static bool CanView(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, IChainElement item)
        => item switch
        {
            TestCase testCase => new TestCaseTreeController(project, user).CanViewTestCase(testCase),
            ReqChapter chapter => new ReqChapterTreeController(project, user).CanViewChapter(chapter),
            PlannedTestCase plannedTestCase => new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedTestCase),
            _ => false
        };

    private static string[] GetChainIds(IChainElement item)
        => item.ChainUniqueIDs ?? Array.Empty<string>();

    /// <summary>
    /// Each element in root's chain, plus root itself, becomes "table:id:ids", with its IDs sorted
    /// and joined by U+001E. The entries are then sorted ordinally and joined by U+001D, so the
    /// result does not depend on the order GetChainedItems returns them in.
    /// </summary>
    private static string FingerprintNetwork(IChainElement root)
        => string.Join(
            '\u001D',
            ChainingManager.GetChainedItems(root, true, false)
                .Append(root)
                .DistinctBy(item => $"{item.ChainItemTableName}:{item.ChainItemID}", StringComparer.OrdinalIgnoreCase)
                .Select(item => $"{item.ChainItemTableName}:{item.ChainItemID}:{string.Join('\u001E', GetChainIds(item).OrderBy(value => value, StringComparer.Ordinal))}")
                .OrderBy(value => value, StringComparer.Ordinal));

    private static string NormalizeQuery(string? value)
    {
        value = value?.Trim() ?? string.Empty;

        // For example, a 250-character query after trimming keeps its first 200 characters.
        return value.Length <= MaximumTargetQueryLength
            ? value
            : value[..MaximumTargetQueryLength];
    }

    /// <summary>
    /// An empty or whitespace query matches every chapter. Otherwise the query must appear as a
    /// substring of the title or the full visual path, ignoring case in the current culture. A null
    /// title or path counts as no match.
    /// </summary>
    private static bool Matches(ReqChapter chapter, string query)
        => string.IsNullOrWhiteSpace(query)
            || (((ITitle)chapter).Title?.Contains(query, StringComparison.CurrentCultureIgnoreCase) ?? false)
            || (((IVisualPathProvider)chapter).FullVisualPath?.Contains(query, StringComparison.CurrentCultureIgnoreCase) ?? false);
}
