/*
 * Move request with a direction string that is compared against four literal constants, plus a
 * wrapper that holds a list of item references for actions over several items.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;

public sealed class RequirementItemMoveRequest
{
    public const string UpDirection = "up";
    public const string DownDirection = "down";
    public const string FirstDirection = "first";
    public const string LastDirection = "last";

    public int Id { get; set; }
    public string ItemKind { get; set; } = string.Empty;
    public string Direction { get; set; } = string.Empty;
}

public sealed class RequirementItemsActionRequest
{
    public List<RequirementItemActionRequest> Items { get; set; } = new();
}
