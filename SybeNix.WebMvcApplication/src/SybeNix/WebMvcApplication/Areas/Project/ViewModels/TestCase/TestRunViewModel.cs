/*
 * An empty sealed class; it declares no members and holds no data.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase;

public sealed class TestRunViewModel
{
}
