/*
 * Asks to move a variant by its id. Direction takes strings such as the four constants below, and
 * MoveUp is a separate boolean.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestVariantMoveRequest
{
	public const string UpDirection = "up";
	public const string DownDirection = "down";
	public const string FirstDirection = "first";
	public const string LastDirection = "last";

	public int Id { get; set; }

	public bool MoveUp { get; set; }

	/// <summary>
	/// This has no default, so it is null when the request omits it.
	/// </summary>
	public string Direction { get; set; }
}
