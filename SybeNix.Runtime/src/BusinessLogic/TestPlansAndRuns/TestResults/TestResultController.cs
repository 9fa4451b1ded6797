/*
 * Provides helpers for test result modes and for the cumulated test result of result-aware items.
 * The mode helpers read BrowsableAttribute and ImageKeyAttribute from the TestResultMode enum
 * fields to list the modes shown in the GUI and to map an image key back to a mode.
 * IntelliGetCumulatedTestResult asks the item for its cached cumulated result, and on a miss
 * calculates it live and stores it back through the item. The static get, set and clear methods
 * keep that value in the project's PersistentCacheManager as an integer result ID under
 * "CumulatedTestResultID", and skip caching for items that carry their own test result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using Ralvenor.VoyagerLibrary.Core.Logging;

using ZetaShortPaths;

using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.BusinessLogic.PersistentCaching;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults
{
    public static class TestResultController
    {
        #region TestResult related code

        #region Methods

        #region GetBrowsableTestResultModes

        /// <summary>
        /// Enum.GetValues yields one entry per declared name, so Distinct drops repeats when two
        /// names share a value. Each remaining mode is kept only if IsTestResultModeBrowsable
        /// allows it.
        /// </summary>
        private static IEnumerable<TestResultMode> GetBrowsableTestResultModes()
        {
            return
                from TestResultMode mode in Enum.GetValues(typeof(TestResultMode)).Cast<TestResultMode>().Distinct()
                where IsTestResultModeBrowsable(mode)
                select mode;
        }

        #endregion

        #region GetBrowsableTestResultModeImageKeys

        /// <summary>
        /// Gets the image keys of the modes that are shown in the GUI.
        /// </summary>
        /// <returns>The image keys.</returns>
        public static List<string> GetBrowsableTestResultModeImageKeys()
        {
            return
                (
                    from mode
                        in GetBrowsableTestResultModes()
                    where
                        IsTestResultModeBrowsable(mode)
                    select
                        ImageKeyAttribute.GetImageKey(mode)
                ).ToList();
        }

        #endregion

        #region GetTestResultModeByImageKey

        /// <summary>
        /// Gets the mode from an image key.
        /// </summary>
        /// <param name="imageKey">The image key to search for.</param>
        public static TestResultMode GetTestResultModeByImageKey(string imageKey)
        {
            // Scans every enum value, hidden ones included. If no image key matches,
            // FirstOrDefault returns default(TestResultMode), the value 0, rather than failing.
            return
                (
                    from TestResultMode mode in Enum.GetValues(typeof(TestResultMode))
                    where imageKey.EqualsNoCase(ImageKeyAttribute.GetImageKey(mode))
                    select mode
                ).FirstOrDefault();
        }

        #endregion

        #region IsTestResultModeBrowsable

        /// <summary>
        /// Get how it is regulated whether the mode should be shown in the GUI.
        /// </summary>
        /// <param name="mode">The mode to check.</param>
        /// <returns>Whether the mode should be shown in the GUI.</returns>
        public static bool IsTestResultModeBrowsable(TestResultMode mode)
        {
            // Reads the BrowsableAttribute of the enum field named by DeclaredName() through
            // reflection, without inherited attributes.
            var attributes = (BrowsableAttribute[]) mode.GetType().GetField(
                mode.DeclaredName()).GetCustomAttributes(typeof(BrowsableAttribute), false);

            // A mode with no BrowsableAttribute counts as browsable, so only an explicit
            // Browsable(false) hides it. Only the first attribute is consulted.
            return attributes.Length == 0 || attributes[0].Browsable;
        }
        #endregion

        #endregion

        #region Special cumulated result calculation and caching related methods.

        #region IntelliGetCumulatedTestResult
        /// <summary>
        /// Tries to retrieve the cached cumulated test result of the
        /// planned test case, and if it doesn't exist, calculates it, and sets
        /// it to the cache.
        /// </summary>
        /// <returns>The cached test result.</returns>
        internal static TestResultCumulationInfo IntelliGetCumulatedTestResult(ITestResultAware testResultAware, object userState)
        {
            // An int userState is the nesting depth, and any other userState passes through
            // unchecked. A depth above 15 throws before the cache is touched: 15 still proceeds,
            // but 16 fails.
            if (userState is int && (int)userState > 15)
            {
                throw new Exception(string.Format(Resources.NestingDepthExceeded, 15));
            }

            var result = testResultAware.GetCachedCumulatedTestResult();
            if (result == null)
            {
                // The depth handed on is one more than received, so 3 becomes 4. If the live
                // calculation calls back here, the counter rises each level until the check above
                // fires.
                result = testResultAware.GetLiveCalculatedCumulatedTestResult(userState is int ? (int?)userState + 1 : userState);
                // The freshly calculated value is written back, even when it is null, so the next
                // call for the same item finds it.
                testResultAware.SetCachedCumulatedTestResult(result);
                Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.Info("Cache MISS for cumulated test result for item '{0}' ('{1}') (value '{2}').",
                    testResultAware.GetType().Name,
                    testResultAware.ID,
                    result?.TestResult?.ID.ToString(CultureInfo.InvariantCulture) ?? "<NULL>");
            }
            else
            {
                Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.Info("Cache HIT for cumulated test result for item '{0}' ('{1}') (value '{2}').",
                    testResultAware.GetType().Name,
                    testResultAware.ID,
                    result.TestResult?.ID ?? 0);
            }
            return result;
        }
        #endregion

        #region GetCachedCumulatedTestResult (implementation (without cache))
        /// <summary>
        /// Items with their own test result are never cached. They are calculated live with a null
        /// userState, so no depth counting starts. Other items must also implement
        /// IPersistentCacheAware, or an ArgumentException is thrown.
        /// </summary>
        internal static TestResultCumulationInfo GetCachedCumulatedTestResult(ITestResultAware testResultAware)
        {
            if (testResultAware.HasOwnTestResult)
            {
                return testResultAware.GetLiveCalculatedCumulatedTestResult(null);
            }

            var persistentCacheAwareResult = testResultAware as IPersistentCacheAware;
            if (persistentCacheAwareResult == null)
            {
                throw new ArgumentException(Resources.SR_TestResultHelper_SetCachedCumulatedTestResult_ImplementorMustAlsoImplementIPersistentCacheAware, "testResultAware");
            }

            var cacheValueID = testResultAware.Project.PersistentCacheManager.GetCacheValueIntegerForObject(persistentCacheAwareResult, "CumulatedTestResultID");
            // Maps the stored ID back to a result. The empty result's ID gives the project's empty
            // result, and any other positive ID is loaded through TestRunManager. Anything else,
            // such as the 0 stored for a null value, gives null.
            var result = cacheValueID == TestResult.GetEmpty(testResultAware.Project).ID
                ? TestResult.GetEmpty(testResultAware.Project)
                : (cacheValueID > 0 ? testResultAware.Project.TestRunManager.GetTestResultByID(cacheValueID) : null);

            Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.Info("Getting cache for cumulated test result for item '{0}' ('{1}') as '{2}'.",
                testResultAware.GetType().Name,
                testResultAware.ID,
                result?.ID.ToString(CultureInfo.InvariantCulture) ?? "<NULL>");

            return TestResultCumulationInfo.Create(result);
        }
        #endregion

        #region ClearCachedCumulatedTestResult
        /// <summary>
        /// Clearing means setting null, which stores 0. Items with their own test result are left
        /// untouched and nothing is logged for them.
        /// </summary>
        internal static void ClearCachedCumulatedTestResult(ITestResultAware testResultAware)
        {
            if (!testResultAware.HasOwnTestResult)
            {
                Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.Info("Clearing cache for cumulated test result for item '{0}' ('{1}').",
                                                                 testResultAware.GetType().Name,
                                                                 testResultAware.ID);
                SetCachedCumulatedTestResult(testResultAware, null);
            }
        }
        #endregion

        #region SetCachedCumulatedTestResult
        /// <summary>
        /// For items with their own test result this call does nothing. Otherwise it stores the
        /// result's ID, or 0 when the value or its TestResult is null.
        /// </summary>
        internal static void SetCachedCumulatedTestResult(ITestResultAware testResultAware, TestResultCumulationInfo value)
        {
            if (!testResultAware.HasOwnTestResult)
            {
                var persistentCacheAwareResult = testResultAware as IPersistentCacheAware;
                if (persistentCacheAwareResult == null)
                {
                    throw new ArgumentException(Resources.SR_TestResultHelper_SetCachedCumulatedTestResult_ImplementorMustAlsoImplementIPersistentCacheAware, "testResultAware");
                }

                Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.Info("Setting cache for cumulated test result for item '{0}' ('{1}') to '{2}'.",
                                                                 testResultAware.GetType().Name,
                                                                 testResultAware.ID,
                                                                 value?.TestResult?.ID.ToString(CultureInfo.InvariantCulture) ?? "<NULL>");

                testResultAware.Project.PersistentCacheManager.SetCacheValueIntegerForObject(persistentCacheAwareResult, "CumulatedTestResultID", value?.TestResult?.ID ?? 0);

                // The two planned test case result item types also get their TestResult property
                // set, so the in-memory object matches the persisted ID.
                if (testResultAware is PlannedTestCases.PlannedTestCaseResultItem)
                {
                    var result = testResultAware as PlannedTestCases.PlannedTestCaseResultItem;
                    result.TestResult = value?.TestResult;
                }
                if (testResultAware is PlannedTestCases.PlannedTestCaseResultItemDetail)
                {
                    var result = testResultAware as PlannedTestCases.PlannedTestCaseResultItemDetail;
                    result.TestResult = value?.TestResult;
                }
            }
        }
        #endregion
        #endregion

        #region CheckTransformNullEmpty
        /// <summary>
        /// Checks the result and if it's NULL, transforms it to EMPTY.
        /// </summary>
        /// <param name="project">The project to do it in.</param>
        /// <param name="result">The result to check.</param>
        /// <returns>We don't want no null.</returns>
        public static TestResultCumulationInfo CheckTransformNullEmpty(Projects.Project project, TestResultCumulationInfo result)
        {
            // A missing TestResult and the project's null result both count as null, and are
            // passed with the empty result to TestResultCumulationInfoHelper.CopySet. Any other
            // result is returned unchanged.
            if (result?.TestResult == null || result.TestResult == TestResult.GetNull(project))
            {
                return TestResultCumulationInfoHelper.CopySet(result, TestResult.GetEmpty(project));
            }

            return result;
        }
        #endregion

        #region CheckTransformNullNull
        /// <summary>
        /// Transforms the null result to null.
        /// </summary>
        /// <param name="project">The project to do it in.</param>
        /// <param name="result">The result to check.</param>
        /// <returns>Null if the result is null or the null result, otherwise the result.</returns>
        public static TestResultCumulationInfo CheckTransformNullNull(Projects.Project project, TestResultCumulationInfo result)
        {
            // Uses the same null test as CheckTransformNullEmpty but returns null instead, so a
            // plain null check tells the caller there is no real result.
            if (result?.TestResult == null || result.TestResult == TestResult.GetNull(project))
            {
                return null;
            }

            return result;
        }
        #endregion

        #endregion
    }
}
