/*
 * Builds the data for the Windows client's main dashboard for one tree node. It loads the project
 * from the client's local folder path and picks the grid filler that matches the node's object
 * type, or the test plan root filler when no item ID is given. It then adds promoted attributes to
 * the summary and returns the grid, the distinct results and the summary as XML strings, along
 * with one display info per grid row.
 */
using System.Data;
using System.Drawing;
using RuntimeWebMain.Services;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Sys;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainDashboardCalculation;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainDashboardCalculation;

/// <summary>
/// Calculates the dashboard of the main window's selected tree item (test plan root, test folder,
/// plan, environment or run): the cumulated results grid, the distinct results and the summary,
/// serialized for the Windows client.
/// </summary>
public sealed class WindowsClientMainDashboardCalculationProcessor(IAppManager appManager)
{
    public MainDashboardCalculationResultModel CalculateMainDashboard(MainDashboardCalculationInfoModel information)
    {
        // The project is found by the folder path the client uses, not by its unique ID; the
        // loaded info is disposed when the method returns.
        using var clientProjectInfo = FullProjectLoader.GetInfoByFolderPath(information.ClientProjectLocalFolderPath, appManager);
        var project = clientProjectInfo.Project
            ?? throw new Exception(string.Format(WebResources.ProjectWithLocalFolderPathNotFound, information.ClientProjectLocalFolderPath));
        var user = project.UserManager.GetUserByID(information.ProjectUserID);
        // The client sends the usage as an integer, which is cast straight to DashboardUsage.
        var usage = (DashboardUsage)information.DashboardUsage;
        var dashboard = new DashboardFillInformation(project);
        // An ID of zero or less loads no object; the switch can then match only the test plan
        // root, through its table name.
        DBObjectBase item = information.NodeItemID > 0
            ? project.LoadDynamicDBObject(information.NodeItemID, information.NodeItemTableName)
            : null;
        // A node type not listed here, or a null item with another table name, leaves the grid
        // unfilled, and the method still returns its tables.
        switch (item)
        {
            case TestRun testRun:
                new CumulatedGridFillerTestRun().Fill(usage, null, dashboard.Grid, testRun, out _, user);
                break;
            case TestPlan testPlan:
                new CumulatedGridFillerTestPlan().Fill(usage, null, dashboard.Grid, testPlan, out _, user);
                break;
            case TestContainer testContainer:
                new CumulatedGridFillerTestContainer().Fill(usage, null, dashboard.Grid, testContainer, out _, user);
                break;
            case TestEnvironment testEnvironment:
                new CumulatedGridFillerTestEnvironment().Fill(usage, null, dashboard.Grid, testEnvironment, out _, user);
                break;
            // The root is recognised by comparing the table name with that of a new TestPlanRoot,
            // and its filler works on the whole project.
            case null when information.NodeItemTableName == new TestPlanRoot().TableName:
                new CumulatedGridFillerTestPlanRoot().Fill(usage, null, dashboard.Grid, project, out _, user);
                break;
        }
        // Only items that carry attributes get their promoted attributes added to the summary.
        if (item is IAttributeAware attributeAware)
        {
            DashboardFillHelper.CheckAddPromotedAttributes(dashboard.Summary, attributeAware);
        }

        // The client pairs the row infos with the grid's rows by position.
        var cumulatedTable = dashboard.Grid.CumulatedTable;
        // A row without an entry in CumulatedRowInfo gets an empty model, so the array keeps
        // exactly one element per row. ToHtml turns Color.FromArgb(255, 0, 0) into "#FF0000" and a
        // named color such as Color.Red into "Red". A missing result item gives ID 0 and no table
        // name.
        var rowInfos = cumulatedTable.Rows.Cast<DataRow>()
            .Select(row => dashboard.Grid.CumulatedRowInfo.TryGetValue(row, out RowInformation rowInfo)
                ? new MainDashboardCumulatedRowInfoModel
                {
                    ImageKey = rowInfo.ImageKey,
                    Color = ColorTranslator.ToHtml(rowInfo.Color),
                    ResultItemID = rowInfo.ResultItem?.ID ?? 0,
                    ResultItemTableName = rowInfo.ResultItem?.TableName
                }
                : new MainDashboardCumulatedRowInfoModel())
            .ToArray();
        // The title falls back to the project's name when there is no item, when the item has no
        // title, or when its title is null.
        return new MainDashboardCalculationResultModel
        {
            IsSuccess = true,
            SessionID = information.SessionID,
            Title = (item as ITitle)?.TitleIntelligent ?? project.Name,
            XmlSerializedCumulatedTable = cumulatedTable.SerializeTableToString(),
            XmlSerializedDistinctTestResultsTable = dashboard.Grid.DistinctTestResultsTable.SerializeTableToString(),
            XmlSerializedSummary = dashboard.GetSummaryAsTable().SerializeTableToString(),
            CumulatedRowInfos = rowInfos
        };
    }
}
