/*
 * An empty sealed class: it declares no members, so instances carry no data.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsObjectAttributeSaveValue
{
}
