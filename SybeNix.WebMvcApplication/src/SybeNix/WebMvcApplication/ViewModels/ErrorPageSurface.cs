/*
 * Error page surfaces; Default is explicitly 0, so an unset value selects it.
 */
namespace SybeNix.WebMvcApplication.ViewModels;

public enum ErrorPageSurface
{
    Default = 0,
    Admin = 1,
    Project = 2
}
