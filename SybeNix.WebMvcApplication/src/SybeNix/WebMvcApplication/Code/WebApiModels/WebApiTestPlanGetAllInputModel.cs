/*
 * Input naming the project whose test plans are requested, by ProjectUniqueID.
 */
using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.Code.WebApiModels
{
    public class WebApiTestPlanGetAllInputModel
    {
        [Required]
        public string ProjectUniqueID { get; set; }
    }
}
