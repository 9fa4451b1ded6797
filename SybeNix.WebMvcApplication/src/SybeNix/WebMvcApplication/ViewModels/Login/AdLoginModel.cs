/*
 * Holds the form input for a login with an AD user name, password and optional domain, plus an
 * error text to show back to the user.
 */
using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.ViewModels.Login
{
    public class AdLoginModel
    {
        [Required]
        [Display(Name = "UserName", ResourceType = typeof(Resources.AccountRes))]
        public string AdUserName { get; set; }
        [Required]
        [Display(Name = "Password", ResourceType = typeof(Resources.AccountRes))]
        public string AdPassword { get; set; }
        /// <summary>
        /// Unlike the user name and password, the domain has no [Required], so it may be left
        /// empty.
        /// </summary>
        [Display(Name = "AdDomain", ResourceType = typeof(Resources.AccountRes))]
        public string AdDomain { get; set; }

        public string ErrorMessage { get; set; }
    }
}
