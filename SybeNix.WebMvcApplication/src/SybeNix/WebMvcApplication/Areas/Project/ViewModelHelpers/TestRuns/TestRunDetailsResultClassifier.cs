#region Using Directives

using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

#endregion

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRuns {
    /// <summary>
         /// Classifies test results by mode to determine open, tested, and problem states.
         /// </summary>
    public static class TestRunDetailsResultClassifier {
        #region Methods

        /// <summary>
        /// Checks whether the result is still open (not yet tested).
        /// </summary>
        /// <param name="result">The test result to check.</param>
        /// <returns>True if the result is open; otherwise, false.</returns>
        public static bool IsOpen(TestResult result) {
            // A missing or empty result counts as open, so entries without any recorded result
            // lower the progress.
            return result == null || result.IsNullOrEmptyResult || result.Mode == TestResultMode.Open;
        }

        /// <summary>
        /// Checks whether the result has been tested (not open).
        /// </summary>
        /// <param name="result">The test result to check.</param>
        /// <returns>True if the result has been tested; otherwise, false.</returns>
        public static bool IsTested(TestResult result) {
            // Open and tested are exact complements, so every result falls into exactly one of the
            // two.
            return !IsOpen(result);
        }

        /// <summary>
        /// Checks whether the result indicates an error (SystemError or ManualOrUnknownProblem).
        /// </summary>
        /// <param name="result">The test result to check.</param>
        /// <returns>True if the result is a problem; otherwise, false.</returns>
        public static bool IsProblem(TestResult result) {
            // A null or empty result is never a problem, even if its Mode would match; problems
            // are always also tested unless the mode is Open.
            return result is {
                       IsNullOrEmptyResult: false,
                       Mode: TestResultMode.SystemError or TestResultMode.ManualOrUnknownProblem
                   };
        }

        #endregion
    }
}
