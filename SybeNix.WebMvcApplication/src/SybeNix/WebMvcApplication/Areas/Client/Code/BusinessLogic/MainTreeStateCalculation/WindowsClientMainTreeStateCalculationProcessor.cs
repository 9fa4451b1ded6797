/*
 * Looks up the cumulated test result for one tree node and returns it as a
 * MainTreeStateCalculationResultModel. It loads the full project from the client folder path, then
 * loads the node's database object by ID and table name. Each exit echoes the SessionID back. A
 * missing node, or a node with no test result, returns IsSuccess=true with the result fields left
 * at their defaults.
 */
using System;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainTreeStateCalculation;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Localization;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainTreeStateCalculation
{
    /// <summary>
    /// Helper class for preparing Main-Tree-State - usage from web-project
    /// (prepare for Main-Tree and calculate various state stuff)
    /// </summary>
    public sealed class WindowsClientMainTreeStateCalculationProcessor
    {
        /// <summary>
        /// Passed to FullProjectLoader so it can map the folder path and reach the HTTP context.
        /// </summary>
        private IAppManager m_webHostEnvironment;

        public WindowsClientMainTreeStateCalculationProcessor(
            IAppManager webHostEnvironment)
        {
            m_webHostEnvironment = webHostEnvironment;
        }
        
        public MainTreeStateCalculationResultModel CalculateMainTreeState(MainTreeStateCalculationInfoModel information)
        {
            if (information.NodeItemID <= 0 || string.IsNullOrEmpty(information.NodeItemTableName))
            {
                // this case here is legal (may occur) and represents a case where there is NO (important) item that should be calculated
                return new MainTreeStateCalculationResultModel { IsSuccess = true, SessionID = information.SessionID };
            }

            // load project
            using var clientProjectInfo = FullProjectLoader.GetInfoByFolderPath(information.ClientProjectLocalFolderPath, m_webHostEnvironment);
            // clientProjectInfo is declared with using var, so it is disposed when this method
            // returns. testResultData is read before that happens.
            var project = clientProjectInfo.Project;
            if (project == null)
            {
                throw new Exception(string.Format(
                    WebResources.ProjectWithLocalFolderPathNotFound, information.ClientProjectLocalFolderPath));
            }

            // get cumulated-test-result
            var dbo = project.LoadDynamicDBObject(information.NodeItemID, information.NodeItemTableName);
            // Objects that do not implement ITestResultAware give null here and take the early
            // success return below.
            var testResultAware = dbo as ITestResultAware;
            var testResultData = testResultAware?.GetCumulatedTestResult();
            if (testResultData == null)
            {
                return new MainTreeStateCalculationResultModel { IsSuccess = true, SessionID = information.SessionID };
            }

            // prepare for Main-Tree update and return:
            return new MainTreeStateCalculationResultModel()
            {
                IsSuccess = true,
                SessionID = information.SessionID,
                CumulationRelevantDate = testResultData.CumulationRelevantDate,
                TestCaseID = testResultData.TestCaseID,
                TestCaseVariantID = testResultData.TestCaseVariantID,
                TestResultID = testResultData.TestResult?.ID ?? 0,
            };
        }
    }
}
