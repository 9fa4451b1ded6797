/*
 * Input that selects one test run by its ID within the project given by ProjectUniqueID.
 */
using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.Code.WebApiModels
{
    public class WebApiTestRunStatusInputModel
    {
        [Required]
        public string ProjectUniqueID { get; set; }

        [Required]
        public int TestRunID { get; set; }
    }
}
