/*
 * Models for the guest status-share page and for an API reply that carries only a success flag.
 */
namespace SybeNix.WebMvcApplication.ViewModels;

public sealed class StatusShareGuestViewModel
{
    public Runtime.Code.BusinessLogic.Projects.StatusSharing.StatusShareProjection? Guest { get; init; }
    public bool Exchange { get; init; }
    public string? Error { get; init; }
}

public sealed class StatusResponseApiModel
{
    public bool Success { get; set; }
}
