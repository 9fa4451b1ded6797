/*
 * Reply that lists the IDs of the requested test runs.
 */
namespace SybeNix.WebMvcApplication.Code.WebApiModels
{
    public class WebApiTestRunGetAllResultModel
    {
        public int[] TestRunIDs { get; set; }
    }
}
