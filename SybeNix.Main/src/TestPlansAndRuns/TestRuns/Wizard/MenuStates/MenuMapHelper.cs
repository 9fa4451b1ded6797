/*
 * Sets the icons of test run wizard menu items from test result states that the server backend
 * calculates. MenuMapItem ties a menu item to a planned test unit, case or variant. The overloads
 * of UpdateMenuResultImage find the matching map item and pass it to the overload that takes a map
 * item and a result item. That overload asks the server's CalculateMainTreeState for the node's
 * result, either on a thread pool worker with the image applied in a post-execute callback, or
 * directly on the calling thread. SetTestResultNodeStateImage then draws the result's state vector
 * on the menu item.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.ThreadPooling;

using SybeNix.Main.Main.LeftTree.TreeImages;
using DevExpress.XtraBars;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainTreeStateCalculation;
using SybeNix.Main.ServerBackend;
using SybeNix.Main.AppHost;
using VelbeLio;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Main.TestPlansAndRuns.TestRuns.Wizard.MenuStates
{
    #region Helper objects

    /// <summary>
    /// Maps tree menu items to test cases, variants and units
    /// </summary>
    internal sealed class MenuMapItem
    {
        public BarItem MenuItem
        {
            get;
            set;
        }

        /// <summary>
        /// The update overloads pick the result object from these in the order variant, unit, case,
        /// using the first one that is set.
        /// </summary>
        public PlannedTestUnit TestUnit
        {
            get;
            set;
        }

        public PlannedTestCase TestCase
        {
            get;
            set;
        }

        public PlannedTestCaseVariant TestCaseVariant
        {
            get;
            set;
        }
    }

    #endregion Helper objects

    internal static class MenuMapHelper
    {
        #region Public methods

        /// <summary>
        /// Update a test run menu item's image according to result item. Loads data from server.
        /// </summary>
        public static void UpdateMenuResultImage(IList<MenuMapItem> menuMap, PlannedTestCaseResultItem resultItem, AdHocBusinessLogicCache adHocCache, AsynchronousMode asynchronous)
        {
            // Only variant entries can match. When none has the result item's variant ID,
            // FirstOrDefault returns null and the called overload returns without doing anything.
            UpdateMenuResultImage(menuMap.FirstOrDefault(mi => mi.TestCaseVariant != null && mi.TestCaseVariant.ID == resultItem.PlannedTestCaseVariantID), resultItem, adHocCache, asynchronous);
        }

        /// <summary>
        /// Update a test run menu item's image according to an ITestResultAware being either a 
        /// test case variant, a test unit or a test case. Loads data from server.
        /// </summary>
        public static void UpdateMenuResultImage(IList<MenuMapItem> menuMap, ITestResultAware tra, AdHocBusinessLogicCache adHocCache, AsynchronousMode asynchronous)
        {
            // The first map item whose variant, unit or case carries the given ID wins. The
            // null-conditional operators make an item that lacks one of these skip that
            // comparison.
            UpdateMenuResultImage(menuMap.FirstOrDefault(mi => mi.TestCaseVariant?.ID == tra.ID || mi.TestUnit?.ID == tra.ID || mi.TestCase?.ID == tra.ID), adHocCache, asynchronous);
        }

        /// <summary>
        /// Update a test run menu item's image according to a menu map item (including the result item).
        /// </summary>
        public static void UpdateMenuResultImage(MenuMapItem mapItem, AdHocBusinessLogicCache adHocCache, AsynchronousMode asynchronous)
        {
            // A null map item or a missing variant yields a null result item here.
            UpdateMenuResultImage(mapItem, mapItem?.TestCaseVariant?.ResultItem, adHocCache, asynchronous);
        }

        /// <summary>
        /// Update a test run menu item's image according to a menu map item and a corresponding result item.
        /// </summary>
        public static void UpdateMenuResultImage(MenuMapItem mapItem, PlannedTestCaseResultItem resultItem, AdHocBusinessLogicCache adHocCache, AsynchronousMode asynchronous)
        {
            if (mapItem == null) return;
            // The chosen object must derive from DBObjectBase, because its table name and ID
            // identify the node in the server request.
            ITestResultAware tra = mapItem.TestCaseVariant ?? mapItem.TestUnit as ITestResultAware ?? mapItem.TestCase;
            DBObjectBase dbo = (DBObjectBase)tra;

            // Only these two modes run the server call on a thread pool worker. Every other mode
            // runs it on the calling thread in the else branch.
            if (asynchronous == AsynchronousMode.DifferentThreadNoProgressDialogSynchTreeNodeOperations ||
                asynchronous == AsynchronousMode.DifferentThreadWithProgressDialogSynchTreeNodeOperations)
            {
                // Shows the empty-result image at once when the item has no image yet, so the item
                // is not blank while the worker runs. An existing image stays until the result
                // arrives.
                if (!hasTestResultNodeStateImage(mapItem))
                {
                    SetTestResultNodeStateImage(mapItem, TestResult.GetEmpty(tra.Project));
                }

                ThreadPoolManager.Instance.QueueWorkItem(
                    "Update test run wizard menu state image for '" + mapItem.MenuItem.Caption +
                    "', type '" + dbo.GetType().Name + "' ID " + dbo.ID + ".",
                    asynchronous,
                    state =>
                    {
                        MainTreeStateCalculationInfoModel mcInfo = new MainTreeStateCalculationInfoModel();
                        mcInfo.NodeItemTableName = dbo.TableName;
                        mcInfo.NodeItemID = dbo.ID;

                        // Blocks only the worker thread; the synchronous branch uses
                        // ShowProgressDialogIfApplicable instead.
                        MainTreeStateCalculationResultModel result = ServerBackendCallerUiHelper.CallServerBackendService<
                            MainTreeStateCalculationInfoModel, MainTreeStateCalculationResultModel
                        >(
                        new ServerBackendCallerUiJsonInformation<
                            MainTreeStateCalculationInfoModel, MainTreeStateCalculationResultModel
                        >
                        {
                            CallKind = ServerBackendCallKind.CallDirectlyBlocking,
                            MethodName = "CalculateMainTreeState",
                            InputModel = mcInfo
                        }
                        );

                        TestResultCumulationInfo rci = null;
                        // A positive TestResultID means the server found a result. Its case,
                        // variant and cumulation date are copied, and the result itself is loaded
                        // by ID from the current project's TestRunManager. Otherwise an empty
                        // result for the object's project is used.
                        if (result.TestResultID > 0)
                        {
                            rci = TestResultCumulationInfo.CreateEmpty();
                            rci.TestCaseID = result.TestCaseID;
                            rci.TestCaseVariantID = result.TestCaseVariantID;
                            rci.CumulationRelevantDate = result.CumulationRelevantDate;
                            rci.TestResult = MainHost.Current.CurrentProject.TestRunManager.GetTestResultByID(result.TestResultID);
                        }

                        rci = rci ?? TestResultCumulationInfo.Create(TestResult.GetEmpty(tra.Project));
                        // Hands the info to the post-execute callback, which reads it back from
                        // state.Tag and sets the image.
                        state.PostExecuteTag = rci;
                    },
                    new ThreadQueueWorkItemCallbackParameters
                    {
                        PostExecute = state =>
                        {
                            TestResultCumulationInfo rci = (TestResultCumulationInfo)state.Tag;
                            SetTestResultNodeStateImage(mapItem, rci.TestResult);
                        }
                    },
                    ThreadQueueWorkItemPriority.Normal);
            }
            else
            {
                MainTreeStateCalculationInfoModel mcInfo = new MainTreeStateCalculationInfoModel();
                mcInfo.NodeItemTableName = dbo.TableName;
                mcInfo.NodeItemID = dbo.ID;

                MainTreeStateCalculationResultModel result = ServerBackendCallerUiHelper.CallServerBackendService<
                    MainTreeStateCalculationInfoModel, MainTreeStateCalculationResultModel
                >(
                new ServerBackendCallerUiJsonInformation<
                    MainTreeStateCalculationInfoModel, MainTreeStateCalculationResultModel
                >
                {
                    CallKind = ServerBackendCallKind.ShowProgressDialogIfApplicable,
                    MethodName = "CalculateMainTreeState",
                    InputModel = mcInfo
                }
                );

                // Builds the result the same way as the worker branch, but sets the image directly
                // afterwards.
                TestResultCumulationInfo rci = null;
                if (result.TestResultID > 0)
                {
                    rci = TestResultCumulationInfo.CreateEmpty();
                    rci.TestCaseID = result.TestCaseID;
                    rci.TestCaseVariantID = result.TestCaseVariantID;
                    rci.CumulationRelevantDate = result.CumulationRelevantDate;
                    rci.TestResult = MainHost.Current.CurrentProject.TestRunManager.GetTestResultByID(result.TestResultID);
                }

                rci = rci ?? TestResultCumulationInfo.Create(TestResult.GetEmpty(tra.Project));
                SetTestResultNodeStateImage(mapItem, rci.TestResult);
            }
        }
        #endregion

        #region Private set context images

        /// <summary>
        /// A null result falls back to the current project's empty result. When the map item or its
        /// menu item is missing, the result is only logged and discarded.
        /// </summary>
        private static void SetTestResultNodeStateImage(MenuMapItem mapItem, TestResult tr)
        {
            if (mapItem?.MenuItem != null)
            {
                if (tr == null)
                {
                    tr = TestResult.GetEmpty(MainHost.Current.CurrentProject);
                }

                // Clears any bitmap image before setting the SVG state vector chosen by the
                // result's ImageKeyIntelligent, drawn at 16 by 16 pixels with full colorization.
                mapItem.MenuItem.ImageOptions.Image = null;
                mapItem.MenuItem.ImageOptions.SvgImage = TreeImageResourceHelper.GetMainStateVector(tr.ImageKeyIntelligent);
                mapItem.MenuItem.ImageOptions.SvgImageSize = new Size(16, 16);
                mapItem.MenuItem.ImageOptions.SvgImageColorizationMode = DevExpress.Utils.SvgImageColorizationMode.Full;
            }
            else
            {
                LogCentral.Current.Info("Discarding test result '" + tr?.Name + "' for menu item '" + mapItem?.MenuItem?.Caption + "'.");
            }
        }

        /// <summary>
        /// Counts either an SVG image or a Glyph as an existing image; any null along the chain
        /// yields false.
        /// </summary>
        private static bool hasTestResultNodeStateImage(MenuMapItem mapItem)
        {
            return mapItem?.MenuItem?.ImageOptions?.SvgImage != null || mapItem?.MenuItem?.Glyph != null;
        }

        #endregion
    }
}
