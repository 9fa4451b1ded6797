/*
 * Carries per-check options; Empty builds a new instance on every access.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies;

public class DependencyCheckContext
{
	public static DependencyCheckContext Empty => new DependencyCheckContext();

	public bool Force { get; set; }
}
