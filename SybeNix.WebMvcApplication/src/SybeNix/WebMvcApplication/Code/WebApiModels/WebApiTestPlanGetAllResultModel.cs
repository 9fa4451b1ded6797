/*
 * Reply that lists the IDs of a project's test plans.
 */
namespace SybeNix.WebMvcApplication.Code.WebApiModels
{
    public class WebApiTestPlanGetAllResultModel
    {
        public int[] TestPlanIDs { get; set; }
    }
}
