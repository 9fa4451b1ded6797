/*
 * Status reply for a test plan: its name and one run status for each test run.
 */
namespace SybeNix.WebMvcApplication.Code.WebApiModels
{
    public class WebApiTestPlanStatusResultModel
    {
        public WebApiTestRunStatusResultModel[] TestRunResults { get; set; }
        public string Name { get; set; }
    }
}
