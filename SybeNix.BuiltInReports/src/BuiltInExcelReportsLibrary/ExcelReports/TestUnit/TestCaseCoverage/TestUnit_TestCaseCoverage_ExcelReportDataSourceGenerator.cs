/*
 * Registers the test case coverage report with the central report list, offered for test unit tree
 * elements.
 */
using SybeNix.BuiltInExcelReportsLibrary.ExcelReports.Base;
using SybeNix.BuiltInExcelReportsLibrary.Helper;
using SybeNix.BuiltInReportsLibrary.Helper;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.BuiltInExcelReportsLibrary.ExcelReports.TestUnit.TestCaseCoverage
{
    public static class TestUnit_TestCaseCoverage_ExcelReportDataSourceGenerator
    {
        public static void Init(BuiltInExcelReportCentral central)
        {
            central.All.Add(new BuiltInExcelReportInfo
                            {
                                Name = ExcelReportResources.TestUnit_TestCaseCoverage_Report,
                                ReportType = typeof (TestUnit_TestCaseCoverage_ExcelReport),
                                GenerateAndAssignDataSource = (item, report, project, user, parameters) => report.NotifyGenerateAndAssignDataSource(item, project, user, parameters),
                                ForTreeElementType = ForTreeElementTypes.TestUnit,
                                IsVisible = true
                            });
        }
    }
}
