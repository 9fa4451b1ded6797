/*
 * Receives edited user fields from the admin form; IsActive stays true when the post does not send
 * it.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    public sealed class AdminUserEditRequest
    {
        public int Id { get; set; }

        public string? SamName { get; set; }

        public string? Name { get; set; }

        public string? Domain { get; set; }

        public string? EMail { get; set; }

        public bool IsActive { get; set; } = true;
    }
}
