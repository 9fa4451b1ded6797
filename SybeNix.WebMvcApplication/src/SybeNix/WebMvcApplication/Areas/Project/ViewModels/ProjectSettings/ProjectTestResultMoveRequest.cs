/*
 * Carries a request to move one test result, given by Id, either by the MoveUp flag or by a
 * Direction string.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectTestResultMoveRequest
{
    /// <summary>
    /// The four constants are the lower-case direction words for Direction; the property itself
    /// accepts any string or null.
    /// </summary>
    public const string UpDirection = "up";
    public const string DownDirection = "down";
    public const string FirstDirection = "first";
    public const string LastDirection = "last";

    public int Id { get; set; }
    public bool MoveUp { get; set; }
    public string? Direction { get; set; }
}
