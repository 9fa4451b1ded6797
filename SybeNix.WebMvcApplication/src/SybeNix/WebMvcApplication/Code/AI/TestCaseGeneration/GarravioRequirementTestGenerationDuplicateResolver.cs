/*
 * Finds, for each generation candidate and keyed by its id, the existing test cases that the
 * duplicate detector matches against the candidate's title. The candidate overload keeps only each
 * candidate's CandidateId and Title and passes them on as id/title pairs. The pair overload keeps
 * only the test cases that pass the tree controller's CanViewTestCase check for the user, reads up
 * to 5000 of them once, and runs the detector for every title against that same array.
 */
using RuntimeWebMain.AI.TestCaseGeneration;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseGeneration
{
    public static class GarravioRequirementTestGenerationDuplicateResolver
    {
        /// <summary>
        /// Test cases beyond the first 5000 that pass the view check are never compared, so a
        /// duplicate among them is not reported.
        /// </summary>
        private const int MaximumVisibleTestCases = 5000;

        public static IReadOnlyDictionary<string, IReadOnlyList<RequirementTestGenerationDuplicateMatch>> Resolve(
            Project project,
            User user,
            IEnumerable<RequirementTestGenerationCandidate> candidates)
        {
            ArgumentNullException.ThrowIfNull(candidates);
            return Resolve(project, user, candidates.Select(candidate => new KeyValuePair<string, string>(candidate.CandidateId, candidate.Title)));
        }

        public static IReadOnlyDictionary<string, IReadOnlyList<RequirementTestGenerationDuplicateMatch>> Resolve(
            Project project,
            User user,
            IEnumerable<KeyValuePair<string, string>> candidates)
        {
            ArgumentNullException.ThrowIfNull(project);
            ArgumentNullException.ThrowIfNull(user);
            ArgumentNullException.ThrowIfNull(candidates);

            TestCaseTreeController controller = new(project, user);
            // The view filter runs before Take, so the cap counts only viewable test cases;
            // ToArray walks the project tree once so that every candidate is compared against the
            // same array, and a null TitleIntelligent is compared as an empty string.
            var visibleTestCases = project.TestCaseManager.GetAllTestCasesDeepFlat()
                .Where(controller.CanViewTestCase)
                .Take(MaximumVisibleTestCases)
                .Select(testCase => new RequirementTestGenerationDuplicateSource(testCase.ID, testCase.TitleIntelligent ?? string.Empty))
                .ToArray();
            // Keys are compared ordinally, so "A1" and "a1" are two entries; a repeated candidate
            // id makes ToDictionary throw, and an empty candidate sequence yields an empty
            // dictionary.
            return candidates.ToDictionary(
                candidate => candidate.Key,
                candidate => RequirementTestGenerationDuplicateDetector.Detect(candidate.Value, visibleTestCases),
                StringComparer.Ordinal);
        }
    }
}
