/*
 * Identifies an item by Id and ItemKind, together with a PermissionId, for a request about that
 * permission's members.
 */
using SybeNix.Runtime;
using SybeNix.WebMvcApplication;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Permissions;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Permissions
{
    public sealed class PermissionMembersRequest
    {
        public int Id { get; set; }

        public int PermissionId { get; set; }

        public string ItemKind { get; set; } = string.Empty;
    }
}
