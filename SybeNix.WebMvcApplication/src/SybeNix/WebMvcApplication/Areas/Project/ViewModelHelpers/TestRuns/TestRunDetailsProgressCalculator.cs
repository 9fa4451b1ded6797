#region Using Directives

using System;

using Ralvenor.VoyagerLibrary.Core.Common;

#endregion

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestRuns {
    /// <summary>
         /// Calculates progress percentage for test series based on tested and total counts.
         /// </summary>
    public static class TestRunDetailsProgressCalculator {
        #region Methods

        /// <summary>
        /// Calculates the progress percentage for a test series.
        /// </summary>
        /// <param name="testedCount">Number of tested entries.</param>
        /// <param name="totalCount">Total number of entries.</param>
        /// <returns>Progress percentage [0..100].</returns>
        public static double CalculateProgress(int testedCount, int totalCount) {
            // An empty or negative total yields 0 instead of dividing by zero, which in double
            // arithmetic would give NaN or infinity.
            if (totalCount <= 0) {
                return 0.0;
            }

            // Clamping to [0, totalCount] keeps the result within 0..100 even if counts are
            // inconsistent, e.g. 12 tested of 10 gives 100.
            int clampedTestedCount = Math.Max(0, Math.Min(testedCount, totalCount));

            // Example: 3 tested of 8 gives 3.0 / 8.0 * 100 = 37.5.
            return (clampedTestedCount.ToDouble() / totalCount.ToDouble()) * 100.0;
        }

        #endregion
    }
}
