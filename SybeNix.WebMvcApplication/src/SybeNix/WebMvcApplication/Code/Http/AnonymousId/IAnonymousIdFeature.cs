namespace SybeNix.WebMvcApplication.Code.Http.AnonymousId;

/// <summary>
/// The anonymous id of the current request, kept in the request's features.
/// </summary>
public interface IAnonymousIdFeature
{
    string AnonymousId { get; set; }
}
