/*
 * Input that asks for the test runs of one test plan in the project given by ProjectUniqueID.
 */
using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.Code.WebApiModels
{
    public class WebApiTestRunGetAllInputModel
    {
        [Required]
        public string ProjectUniqueID { get; set; }

        [Required]
        public int TestPlanID { get; set; }
    }
}
