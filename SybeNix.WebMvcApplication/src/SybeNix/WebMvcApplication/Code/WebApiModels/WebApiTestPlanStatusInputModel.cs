/*
 * Input that selects one test plan by its ID within the project given by ProjectUniqueID.
 */
using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.Code.WebApiModels
{
    public class WebApiTestPlanStatusInputModel
    {
        [Required]
        public string ProjectUniqueID { get; set; }
        [Required]
        public int TestPlanID { get; set; }
    }
}
