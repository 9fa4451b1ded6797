/*
 * Holds the anonymous id for a request as a settable feature value.
 */
namespace SybeNix.WebMvcApplication.Code.Http.AnonymousId;

public sealed class AnonymousIdFeature : IAnonymousIdFeature
{
    public string AnonymousId { get; set; }
}
